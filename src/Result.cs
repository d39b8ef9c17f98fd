/*
 * Fills the race result panel each time the panel is enabled, using the public fields set before
 * activation. It shows the outcome, both times to three decimals, top speed, acceleration times,
 * shifts, start quality and money won. Speeds and benchmarks follow the player's km/h or mph
 * setting.
 */
using UnityEngine;

public class Result : MonoBehaviour {

	[HideInInspector]
	public float playerTime, enemyTime, acc1, acc2, maxSpeed;
	[HideInInspector]
	public int perfectShifts, totalShifts, totalMoney;
	[HideInInspector]
	public bool perfectStart;

	void OnEnable () {
		bool kmh = CommonScript.i.kmh;
		string unit = kmh ? " km/h" : " mph";
		// A tie counts as a win.
		SetText("result", LocalizationManager.i.GetText(playerTime <= enemyTime ? "WIN" : "LOSE"));
		SetText("playerTime", playerTime.ToString("n3"));
		SetText("enemyTime", enemyTime.ToString("n3"));
		// maxSpeed is held in km/h, and dividing by 1.609 gives mph, so 160 is shown as 99 mph.
		SetText("maxSpeed", (kmh ? maxSpeed : maxSpeed / 1.609f).ToString("n0") + unit);
		SetText("acc1", (kmh ? "0-100" : "0-60") + unit + ": " + acc1.ToString("n3"));
		SetText("acc2", (kmh ? "0-160" : "0-100") + unit + ": " + acc2.ToString("n3"));
		SetText("shifts", perfectShifts + "/" + totalShifts);
		SetText("start", perfectStart ? LocalizationManager.i.GetText("PERFECT_START") : "-");
		SetText("money", CommonScript.i.GetMoneyString(totalMoney));
	}

	void SetText (string path, string text) {
		transform.Find(path).GetComponent<tk2dTextMesh>().text = text;
	}
}
