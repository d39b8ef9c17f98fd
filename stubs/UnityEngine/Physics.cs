// Stand-in for Unity's physics types: a rigidbody moves by its velocity each frame (Engine.Frame); wheel colliders keep values.
namespace UnityEngine {

	public class Rigidbody : Component {
		public Vector3 velocity, centerOfMass;
		public float mass = 1f;
	}

	public class Collider : Component { }

	public struct JointSpring {
		public float spring, damper, targetPosition;
	}

	public struct WheelFrictionCurve {
		public float stiffness;
	}

	public class WheelCollider : Collider {
		public JointSpring suspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
		public float radius = 0.5f, forceAppPointDistance, suspensionDistance = 0.3f;

		// The rigidbody's mass, shared by its wheels.
		public float sprungMass {
			get {
				Rigidbody body = GetComponentInParent<Rigidbody>();
				return body == null ? 0f : body.mass / body.GetComponentsInChildren<WheelCollider>().Length;
			}
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
	}
}
