/*
 * Records one car's ownership, paint and upgrade states; the constructor gives every upgrade a
 * five-slot state array.
 */
using System.Collections.Generic;

public enum UPGRADE{ENGINE, GEARBOX, NITRO, TYRES, WEIGHT}
public enum UPGRADE_STATE{LOCKED, BUY, OWNED, EQUIPPED}
public enum STAT{WEIGHT, POWER, GRIP, SHIFTING}
public enum ColorType{GLOSSY, SATIN, NEON, POLARIZED}

public class CarData {

	public int id;
	public bool owned;
	public ColorType colorType;
	public int colorID;
	public Dictionary<UPGRADE, UPGRADE_STATE[]> upgrade = new Dictionary<UPGRADE, UPGRADE_STATE[]>();

	public CarData () {
		// The slots start as LOCKED, the enum's zero value, because a new array holds default
		// values.
		foreach(UPGRADE u in System.Enum.GetValues(typeof(UPGRADE)))upgrade.Add(u, new UPGRADE_STATE[5]);
	}
}
