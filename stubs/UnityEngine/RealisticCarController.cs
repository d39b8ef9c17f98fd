// Stand-in for Realistic Car Controller: the wheel and skidmark components, and a plain drive for the car
// (engine, gears, grip, NOS) that moves its rigidbody along the car's forward axis.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RCC_WheelCollider : MonoBehaviour {
	public WheelCollider wheelCollider { get { return GetComponent<WheelCollider>(); } }
}

public class RCC_Skidmarks : MonoBehaviour {
	public List<Vector3> marks = new List<Vector3>();
	public void Reset () { marks.Clear(); }
}

public class RCC_CarControllerV3 : MonoBehaviour {
	public enum WheelType { FWD, RWD, AWD, BIASED }
	public static event Action<RCC_CarControllerV3> OnRCCPlayerSpawned;

	public RCC_WheelCollider FrontLeftWheelCollider, FrontRightWheelCollider, RearLeftWheelCollider, RearRightWheelCollider;
	public Transform FrontLeftWheelTransform, FrontRightWheelTransform, RearLeftWheelTransform, RearRightWheelTransform;
	public WheelType _wheelTypeChoise = WheelType.RWD;
	public bool AI, automaticGear = true, NGear, permanentGas, useNOS, changingGear, TCSAct, lowBeamHeadLightsOn;
	public bool engineRunning;
	public float engineTorque = 300f, maxspeed = 240f, engineInertia = 0.1f, gearShiftingDelay = 0.3f;
	public float minEngineRPM = 1000f, maxEngineRPM = 7000f, engineRPM = 1000f, maxEngineSoundPitch = 1.5f;
	public float gasInput, _gasInput, boostInput = 1f, NoS = 100f, NoSConsumption = 50f, bonusForce, speed;
	public int totalGears = 6, currentGear;

	void Awake () {
		new GameObject("All Audio Sources").transform.parent = transform;
		if (GameObject.Find("SkidmarksManager(Clone)") == null) new GameObject("SkidmarksManager(Clone)").AddComponent<RCC_Skidmarks>();
	}

	public void KillOrStartEngine () { engineRunning = !engineRunning; }
	public void TorqueCurve () { }
	public void InitNitroParticles () { }

	public void GearShiftUp () { if (!changingGear) StartCoroutine(ChangeGear(currentGear + 1)); }
	public void GearShiftDown () { if (!changingGear) StartCoroutine(ChangeGear(currentGear - 1)); }

	IEnumerator ChangeGear (int gear) {
		changingGear = true;
		yield return new WaitForSeconds(gearShiftingDelay);
		currentGear = Math.Max(0, Math.Min(totalGears - 1, gear));
		changingGear = false;
	}

	void FixedUpdate () {
		Rigidbody rb = GetComponent<Rigidbody>();
		speed = rb.velocity.magnitude * 3.6f;
		if (!engineRunning) return;
		if (permanentGas) _gasInput = 1f;
		else if (!AI) _gasInput = gasInput;
		bonusForce = Mathf.MoveTowards(bonusForce, 0f, engineTorque * Time.deltaTime);
		if (NGear) {
			float revs = (maxEngineRPM - minEngineRPM) / (1.8f + engineInertia * 2f) * Time.deltaTime;
			engineRPM = Mathf.MoveTowards(engineRPM, minEngineRPM + (maxEngineRPM - minEngineRPM) * _gasInput, revs);
			TCSAct = false;
			return;
		}
		float gearTopSpeed = maxspeed * (currentGear + 1) / totalGears;
		engineRPM = Mathf.Clamp(minEngineRPM + (maxEngineRPM - minEngineRPM) * speed / gearTopSpeed, minEngineRPM, maxEngineRPM);
		if (automaticGear && engineRPM >= maxEngineRPM * 0.95f && currentGear < totalGears - 1) GearShiftUp();
		float nos = 1f;
		if (useNOS && boostInput > 1f && NoS > 0f) {
			nos = boostInput;
			NoS -= NoSConsumption * Time.deltaTime;
		}
		float drive = (engineTorque * _gasInput * nos + bonusForce) * 10f / rb.mass;
		float grip = 2f * (RearLeftWheelCollider.wheelCollider.forwardFriction.stiffness + RearRightWheelCollider.wheelCollider.forwardFriction.stiffness);
		TCSAct = drive > grip;
		if (!changingGear && speed < gearTopSpeed) rb.velocity = rb.velocity + transform.forward * Mathf.Min(drive, grip) * Time.deltaTime;
	}
}
