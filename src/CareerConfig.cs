/*
 * Defines the career opponents as a fixed table of five sets with five enemies each. Every enemy
 * names a car type, engine torque, grip factor and paint. Torque climbs by 15 per race inside a
 * set and by 20 into the next set, from 220 to 600. Grip rises by 0.05 every second race, from 1
 * to 1.5.
 */
using UnityEngine;

public class CareerConfig : MonoBehaviour {

	// One set a tier, one enemy a career race: careerProgress / 5 is the set, careerProgress % 5 the enemy.
	public CareerSet[] careerSet = {
		new CareerSet(new Enemy(1, 220f, 1f, ColorType.GLOSSY, 0), new Enemy(2, 235f, 1f, ColorType.SATIN, 1), new Enemy(3, 250f, 1.05f, ColorType.GLOSSY, 2), new Enemy(4, 265f, 1.05f, ColorType.NEON, 3), new Enemy(4, 280f, 1.1f, ColorType.GLOSSY, 4)),
		new CareerSet(new Enemy(5, 300f, 1.1f, ColorType.SATIN, 0), new Enemy(5, 315f, 1.1f, ColorType.GLOSSY, 1), new Enemy(6, 330f, 1.15f, ColorType.NEON, 2), new Enemy(7, 345f, 1.15f, ColorType.GLOSSY, 3), new Enemy(7, 360f, 1.2f, ColorType.SATIN, 4)),
		new CareerSet(new Enemy(8, 380f, 1.2f, ColorType.GLOSSY, 0), new Enemy(8, 395f, 1.2f, ColorType.NEON, 1), new Enemy(9, 410f, 1.25f, ColorType.SATIN, 2), new Enemy(10, 425f, 1.25f, ColorType.GLOSSY, 3), new Enemy(11, 440f, 1.3f, ColorType.NEON, 4)),
		new CareerSet(new Enemy(12, 460f, 1.3f, ColorType.SATIN, 0), new Enemy(12, 475f, 1.3f, ColorType.GLOSSY, 1), new Enemy(13, 490f, 1.35f, ColorType.NEON, 2), new Enemy(14, 505f, 1.35f, ColorType.SATIN, 3), new Enemy(14, 520f, 1.4f, ColorType.GLOSSY, 4)),
		new CareerSet(new Enemy(15, 540f, 1.4f, ColorType.NEON, 0), new Enemy(15, 555f, 1.4f, ColorType.SATIN, 1), new Enemy(16, 570f, 1.45f, ColorType.GLOSSY, 2), new Enemy(17, 585f, 1.45f, ColorType.NEON, 3), new Enemy(17, 600f, 1.5f, ColorType.SATIN, 4))
	};
}

/// <summary>
/// Wraps one tier's opponents; the params constructor lets the table list them inline, in race
/// order.
/// </summary>
public class CareerSet {

	public Enemy[] enemy;

	public CareerSet (params Enemy[] enemy) {
		this.enemy = enemy;
	}
}

public class Enemy {

	public int carType;
	public float torque;
	public float grip;
	public ColorType colorType;
	public int colorID;

	/// <summary>
	/// For careerProgress 7 the table gives set 1, enemy 2: car type 6, torque 330, grip 1.15, neon
	/// paint with colour 2.
	/// </summary>
	public Enemy (int carType, float torque, float grip, ColorType colorType, int colorID) {
		this.carType = carType;
		this.torque = torque;
		this.grip = grip;
		this.colorType = colorType;
		this.colorID = colorID;
	}
}
