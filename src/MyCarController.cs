/*
 * Drives a car built on RCC_CarControllerV3 in garage or game mode. It swaps in a chassis and
 * wheels loaded from Resources, paints the body, and moves the car along z through the rigidbody.
 * LoadCarModel creates the child named NewChassis that SetColor searches, and SetColor sets
 * bodyRenderer, which UpdateAnimations writes to every frame, so both must run before the first
 * Update. Each frame, keyboard input toggles low-beam lights and steps suspension, a pending Move
 * drives z velocity toward its target, and a rotation value derived from z velocity is fed to the
 * body and glass shaders.
 */
using UnityEngine;

public class MyCarController : MonoBehaviour {

	[HideInInspector]
	public RCC_CarControllerV3 carController;
	int carID;
	public Collider bodyCollider;
	[HideInInspector]
	public Rigidbody rb;
	[HideInInspector]
	public CarSetup carSetup;
	[HideInInspector]
	public bool garage;
	/// <summary>
	/// Accumulated angle written to the shaders' _Rotation property; it rises or falls with z
	/// velocity.
	/// </summary>
	float cubeRot;
	/// <summary>
	/// While true, Update zeroes the rigidbody velocity every frame, holding the car in place.
	/// </summary>
	public bool freezPos;
	Renderer bodyRenderer;
	Renderer glassRenderer;
	/// <summary>
	/// Cached by GetFrontOffset; zero means not yet computed.
	/// </summary>
	float frontOffset;
	[HideInInspector]
	public float suspensionHeight = 0.5f;
	float targetMoveZ;
	float startMoveZ;
	bool animateMove;
	/// <summary>
	/// A move ends once the z speed falls under this value.
	/// </summary>
	float moveTreshold = 0.1f;
	/// <summary>
	/// Cap on z speed while moving toward negative z.
	/// </summary>
	float maxVelocity = 5f;

	void Awake () {
		carController = GetComponent<RCC_CarControllerV3>();
		rb = GetComponent<Rigidbody>();
    }

	void Start() {
	}

	void OnEnable () {
		
		RCC_CarControllerV3.OnRCCPlayerSpawned += RCC_CarControllerV3_OnRCCSpawned;
	}

	public void SetCarID(int carID) {
		this.carID = carID;
	}

	void RCC_CarControllerV3_OnRCCSpawned (RCC_CarControllerV3 RCC)
	{
	}

    void Update() {

		UpdateInput();
		UpdateAnimations();

		if (freezPos) {
			rb.velocity = Vector3.zero;
		}
	}

	void UpdateInput() {

        if (Input.GetKeyDown(KeyCode.L)) {

			carController.lowBeamHeadLightsOn = !carController.lowBeamHeadLightsOn;

		}

		// KeypadPlus lowers the spring target position and KeypadMinus raises it, each press
		// applied at once to all four wheels.
		if (Input.GetKeyDown(KeyCode.KeypadPlus)) {

			suspensionHeight -= 0.1f;
			SetSuspensionHeight(suspensionHeight);
		}

		if (Input.GetKeyDown(KeyCode.KeypadMinus)) {
			
			suspensionHeight += 0.1f;
			SetSuspensionHeight(suspensionHeight);
		}
	}

	void UpdateAnimations() {

		if (animateMove) {

			// Velocity equals the remaining distance per second, so the approach slows near the
			// target; only the negative side is capped. E.g. Move(12) from z = 0 sets the target
			// to -12: d starts at -12 and is capped to -5, and once z reaches about -11.95, d is
			// -0.05, below the 0.1 threshold, so the car stops and freezes.
			float d = targetMoveZ - transform.position.z;
			if (d < -maxVelocity) {
				d = -maxVelocity;
			}
			rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, d);

			if (Mathf.Abs(rb.velocity.z) < moveTreshold) {
				rb.velocity = Vector3.zero;
				animateMove = false;
				freezPos = true;
			}
		}

		// Rotation changes ten degrees per metre of z travel; e.g. z velocity -5 over a 0.02 s
		// frame subtracts 1 degree. Values at or below zero wrap up by 360, with no wrap at the
		// top.
		cubeRot += rb.velocity.z * 10f * Time.deltaTime;
		if (cubeRot <= 0) {
			cubeRot += 360f;
		}
		bodyRenderer.material.SetFloat("_Rotation", cubeRot);

		// glassRenderer is assigned only in LoadCarModel when destroyInterior is set; in garage
		// mode the glass is not updated.
		if (!garage) {
			glassRenderer.material.SetFloat("_Rotation", cubeRot);
		}
	}

	public void SetSuspensionHeight(float height) {
		
		// JointSpring is a struct, so each spring is copied, changed and written back. The front
		// wheels share the front-left copy and the rear wheels the rear-left copy, both taking the
		// suspensionHeight field.
		JointSpring frontSpring = carController.FrontLeftWheelCollider.wheelCollider.suspensionSpring;
		JointSpring rearSpring = carController.RearLeftWheelCollider.wheelCollider.suspensionSpring;

		frontSpring.targetPosition = suspensionHeight;
		rearSpring.targetPosition = suspensionHeight;

		carController.FrontLeftWheelCollider.wheelCollider.suspensionSpring = frontSpring;
		carController.FrontRightWheelCollider.wheelCollider.suspensionSpring = frontSpring;

		carController.RearLeftWheelCollider.wheelCollider.suspensionSpring = rearSpring;
		carController.RearRightWheelCollider.wheelCollider.suspensionSpring = rearSpring;
	}

	public void SetColor(ColorType colorType, int id) {

		// Requires LoadCarModel to have created NewChassis. Every child whose name contains body_
		// is painted, and the last one becomes bodyRenderer.
		GameObject chassis = transform.Find("NewChassis").gameObject;

		foreach (Transform child in chassis.transform) {
			
			if (child.name.ToLower().Contains("body_")) {

				Renderer renderer = child.gameObject.GetComponent<Renderer>();
				bodyRenderer = renderer;

                // High quality or garage mode uses the rotating-reflection shader with the
                // matching cubemap. Otherwise glossy and satin get built-in shaders found by name,
                // and other types keep their current shader.
                if (CommonScript.i.quality == QUALITY.HIGH || garage)
                {
                    bodyRenderer.material.SetTexture("_Cube", garage ? CommonScript.i.cubemapGarage : CommonScript.i.cubemapGame);
					bodyRenderer.material.shader = CommonScript.i.rotateRefShader;
				} else if (colorType == ColorType.GLOSSY) {
					bodyRenderer.material.shader = Shader.Find("Reflective/Diffuse Reflection Spec");
				} else if (colorType == ColorType.SATIN) {
					bodyRenderer.material.shader = Shader.Find("Legacy Shaders/Specular");
				}

				if (colorType == ColorType.GLOSSY) {

					// Glossy, satin and neon drop any extra materials, such as the overlay added
					// for polarized paint, keeping only the first.
					if (renderer.materials.Length > 1) {
						Material bodyMaterial = renderer.material;
						renderer.materials = new Material[] { bodyMaterial };
					}

					bodyRenderer.material.SetFloat("_Matt", 0.5f);

					renderer.material.color = CommonScript.i.glossyColors [id];

				} else if (colorType == ColorType.SATIN) {

					// Satin replaces the cubemap set above with the matt one.
					bodyRenderer.material.SetTexture("_Cube", CommonScript.i.cubemapGameMatt);

					if (renderer.materials.Length > 1) {
						Material bodyMaterial = renderer.material;
						renderer.materials = new Material[] { bodyMaterial };
					}

					bodyRenderer.material.SetFloat("_Matt", 0.1f);

					renderer.material.color = CommonScript.i.satinColors [id];
				} else if (colorType == ColorType.NEON) {

					if (renderer.materials.Length > 1) {
						Material bodyMaterial = renderer.material;
						renderer.materials = new Material[] { bodyMaterial };
					}

					bodyRenderer.material.SetFloat("_Matt", 0.5f);

					renderer.material.color = CommonScript.i.neonColors [id];
				} else if (colorType == ColorType.POLARIZED) {

					// Polarized paint needs two materials, the body material plus the shared
					// polarized overlay, tinted from the first and second color keys of the
					// gradient chosen by id.
					if (renderer.materials.Length < 2) {
						Material bodyMaterial = renderer.material;
						renderer.materials = new Material[] { bodyMaterial, CommonScript.i.polarizedMaterial };
					}

					renderer.materials[0].color = CommonScript.i.polarizedColors [id].colorKeys [0].color;
					renderer.materials[0].SetFloat ("_Matt", 0.5f);
					renderer.materials[1].color = CommonScript.i.polarizedColors [id].colorKeys [1].color;
				}
			}
		}
	}

	public void LoadCarModel(int carID, bool destroyInterior) {

		// Both prefabs are looked up by car id under Resources; carSetup is read from the prefab
		// asset, not from the instance.
		GameObject model = (GameObject)Resources.Load("Cars/car_"+carID, typeof(GameObject));
		GameObject wheel = (GameObject)Resources.Load("Wheels/wheel_"+carID, typeof(GameObject));

		carSetup = model.GetComponent<CarSetup>();

		GameObject oldChassis = transform.Find("Chassis").gameObject;
		// Destroy takes effect later, so the old chassis is hidden at once to keep it from showing
		// alongside the new one.
		oldChassis.SetActive(false);

		GameObject newChassis = Instantiate(model, transform);
		newChassis.transform.position = oldChassis.transform.position;
		// SetColor finds the chassis by this name.
		newChassis.name = "NewChassis";
        
		bodyCollider = newChassis.transform.Find("Collider").GetComponent<Collider>();
        
        Destroy(oldChassis);

		if (destroyInterior) {

			// Interior children are removed. Each glass child whose name does not contain light
			// gets alpha 0.9 and a reflective shader chosen by the same quality rule as the body.
			foreach (Transform child in newChassis.transform) {
				if (child.name.ToLower().Contains("interior")) {
					Destroy (child.gameObject);
				} else if (child.name.ToLower().Contains("glass") && !child.name.ToLower().Contains("light")) {
					glassRenderer = child.gameObject.GetComponent<Renderer>();

					Material m = glassRenderer.material;
					Color mColor = m.color;
					mColor.a = 0.9f;
					m.color = mColor;

					child.gameObject.GetComponent<Renderer>().material = m;

					if (CommonScript.i.quality == QUALITY.HIGH || garage)
						glassRenderer.material.shader = CommonScript.i.rotateRefShaderTransp;
	                else
						glassRenderer.material.shader = Shader.Find("Reflective/Diffuse Reflection Spec");
				}
			}
		}

		// Each wheel collider and wheel transform moves to its hub marker in the new chassis:
		// hub_PL front left, hub_PP front right, hub_ZL rear left, hub_ZP rear right.
		transform.Find("Wheel Colliders/Wheel_FL").position = newChassis.transform.Find("hub_PL").position;
		carController.FrontLeftWheelTransform.position = newChassis.transform.Find("hub_PL").position;

		transform.Find("Wheel Colliders/Wheel_FR").position = newChassis.transform.Find("hub_PP").position;
		carController.FrontRightWheelTransform.position = newChassis.transform.Find("hub_PP").position;

		transform.Find("Wheel Colliders/Wheel_RL").position = newChassis.transform.Find("hub_ZL").position;
		carController.RearLeftWheelTransform.position = newChassis.transform.Find("hub_ZL").position;

		transform.Find("Wheel Colliders/Wheel_RR").position = newChassis.transform.Find("hub_ZP").position;
		carController.RearRightWheelTransform.position = newChassis.transform.Find("hub_ZP").position;

		float wheelYOffset = 0.05f;

		// The colliders are then raised 0.05 along their own up axis.
		carController.FrontLeftWheelCollider.transform.Translate (0, wheelYOffset, 0);
		carController.FrontRightWheelCollider.transform.Translate (0, wheelYOffset, 0);
		carController.RearLeftWheelCollider.transform.Translate (0, wheelYOffset, 0);
		carController.RearRightWheelCollider.transform.Translate (0, wheelYOffset, 0);

		// The existing wheel meshes are removed and a wheel prefab is parented under each wheel
		// transform; the right-side copies are turned 180 degrees about y.
		Destroy (carController.FrontLeftWheelTransform.gameObject.GetComponent<MeshRenderer>());
		Destroy (carController.FrontRightWheelTransform.gameObject.GetComponent<MeshRenderer>());
		Destroy (carController.RearLeftWheelTransform.gameObject.GetComponent<MeshRenderer>());
		Destroy (carController.RearRightWheelTransform.gameObject.GetComponent<MeshRenderer>());

		GameObject tmpWheel = Instantiate (wheel, Vector3.zero, Quaternion.identity);
		tmpWheel.transform.parent = carController.FrontLeftWheelTransform;
		tmpWheel.transform.localPosition = Vector3.zero;
		tmpWheel.transform.localEulerAngles = Vector3.zero;

		tmpWheel = Instantiate (wheel, Vector3.zero, Quaternion.identity);
		tmpWheel.transform.parent = carController.FrontRightWheelTransform;
		tmpWheel.transform.localPosition = Vector3.zero;
		tmpWheel.transform.localEulerAngles = new Vector3 (0, 180, 0);

		tmpWheel = Instantiate (wheel, Vector3.zero, Quaternion.identity);
		tmpWheel.transform.parent = carController.RearLeftWheelTransform;
		tmpWheel.transform.localPosition = Vector3.zero;
		tmpWheel.transform.localEulerAngles = Vector3.zero;

		tmpWheel = Instantiate (wheel, Vector3.zero, Quaternion.identity);
		tmpWheel.transform.parent = carController.RearRightWheelTransform;
		tmpWheel.transform.localPosition = Vector3.zero;
		tmpWheel.transform.localEulerAngles = new Vector3 (0, 180, 0);

		// Collider radius is half the x extent of the Wheel2 skinned mesh bounds in the prefab,
		// measured in that mesh's local units.
		float wheelRadius = wheel.transform.Find ("Wheel2").gameObject.GetComponent<SkinnedMeshRenderer> ().localBounds.extents.x;
		carController.FrontLeftWheelCollider.GetComponent<WheelCollider>().radius = wheelRadius;
		carController.FrontRightWheelCollider.GetComponent<WheelCollider>().radius = wheelRadius;
		carController.RearLeftWheelCollider.GetComponent<WheelCollider>().radius = wheelRadius;
		carController.RearRightWheelCollider.GetComponent<WheelCollider>().radius = wheelRadius;

		carController.InitNitroParticles ();

		// Higher tiers get a higher maximum engine pitch; e.g. tier 3 gives 1.5 + 0.6 = 2.1.
		carController.maxEngineSoundPitch = 1.5f + carSetup.tier * 0.2f;
    }

    public float GetFrontOffset() {

		// Z distance from the car root to the front-left wheel, computed on first call; an offset
		// that is truly zero is recomputed on every call.
		if (frontOffset == 0) {
			
			frontOffset = carController.FrontLeftWheelTransform.position.z - transform.position.z;
		}

		return frontOffset;
	}

	public void Move(float distance) {

		animateMove = true;
		startMoveZ = transform.position.z;
		// A positive distance moves the car toward negative z; UpdateAnimations then drives it
		// there.
		targetMoveZ = startMoveZ - distance;
	}

	public void FinishMove() {

		// Ends a move at once: stops the velocity, freezes the car and snaps z exactly to the
		// target, skipping the rest of the approach.
		rb.velocity = Vector3.zero;
		animateMove = false;
		freezPos = true;
		transform.position = new Vector3 (transform.position.x, transform.position.y, targetMoveZ);
	}
}
