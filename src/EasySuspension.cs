using UnityEngine;

[ExecuteInEditMode]
public class EasySuspension : MonoBehaviour {

	[Range(0, 20)]
	public float naturalFrequency = 10.0f;   // Suspension stiffness / unsprung mass (hz)
	[Range(0, 3)]
	public float dampingRatio = 0.8f;      // Suspension dampness (normal: < 1)
	[Range(-1, 1)]
	public float forceShift = .03f;        // How far below the COG we place the suspension force
	public bool setSuspensionDistance = true;

	void Update () {
		WheelCollider[] wheels = GetComponentsInChildren<WheelCollider>();
		foreach (WheelCollider w in wheels) {
			JointSpring spring = w.suspensionSpring;
			spring.spring = Mathf.Pow(Mathf.Sqrt(w.sprungMass) * naturalFrequency, 2);
			spring.damper = 2*dampingRatio*Mathf.Sqrt(spring.spring*w.sprungMass);
			w.suspensionSpring = spring;

			// Calculate the distance from the center of the wheel (not the contact point) to the ground realtive to the center of mass
			Vector3 wheel_relative_body = transform.InverseTransformPoint(w.transform.position);

			float distance = GetComponent<Rigidbody>().centerOfMass.y - wheel_relative_body.y + w.radius;

			w.forceAppPointDistance = distance - forceShift;

			//Auto-calculate suspension distance, may be needed for wheel skidmarks
			if(spring.targetPosition > 0 && setSuspensionDistance)
				w.suspensionDistance = w.sprungMass * Physics.gravity.magnitude / (spring.targetPosition * spring.spring);

		}
	}
}
