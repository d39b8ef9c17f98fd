/*
 * Holds one car's tuning values as public, inspector-editable fields, with defaults for a tier 1
 * rear-wheel-drive car.
 */
using UnityEngine;

public class CarSetup : MonoBehaviour {

	public int tier = 1;
	public float _mass = 1200f;
	public float _maxEngineTorque = 300f;
	public float _grip = 1f;
	public float _shiftingDelay = 0.3f;
	public float _topSpeed = 240f;
	public int _totalGearsCount = 6;
	public float engineInertia = 0.1f;
	public RCC_CarControllerV3.WheelType _wheelTypeChoise = RCC_CarControllerV3.WheelType.RWD;
}
