// Blank placeholders for the game's scenes and prefabs, whose art is not in the source: only the named parts,
// components, active states, positions and inspector references that the scripts look up. Nothing is drawn.
using System;
using Cinemachine;
using UnityEngine;

public static class Placeholders {

	public static void Register () {
		Engine.RegisterScene("Loading", LoadingScene);
		Engine.RegisterScene("game", GameScene);
		Engine.RegisterPrefabs(Prefab);
	}

	// The object at path under root, made with its parents where missing, with these components added.
	static GameObject Part (GameObject root, string path, params Type[] components) {
		Transform t = root.transform;
		foreach (string name in path == "" ? new string[0] : path.Split('/')) {
			Transform child = t.Find(name);
			if (child == null) {
				child = new GameObject(name).transform;
				child.parent = t;
				child.localPosition = Vector3.zero;
				child.localRotation = Quaternion.identity;
			}
			t = child;
		}
		foreach (Type type in components) t.gameObject.AddComponent(type);
		return t.gameObject;
	}

	static T Add<T> (GameObject root, string path) where T : Component {
		return Part(root, path, typeof(T)).GetComponent<T>();
	}

	static GameObject Hidden (GameObject part) {
		part.SetActive(false);
		return part;
	}

	static void LoadingScene () {
		GameObject root = new GameObject("Loading");
		Loading loading = root.AddComponent<Loading>();
		loading.txtLoading = Add<tk2dTextMesh>(root, "txtLoading");
		loading.loadingIcon = Add<tk2dSprite>(root, "loadingIcon");
	}

	static void GameScene () {
		GameObject common = new GameObject("Common");
		CommonScript script = common.AddComponent<CommonScript>();
		common.AddComponent<CareerConfig>();
		common.AddComponent<AudioSource>();
		common.AddComponent<AudioSource>();
		GameObject loadingScreen = new GameObject("LoadingScreen");
		script.objLoading = loadingScreen;
		script.loadingText = Add<tk2dTextMesh>(loadingScreen, "text");
		script.loadingSprite = Add<tk2dSlicedSprite>(loadingScreen, "progress");
		script.targetCameraGroup = new GameObject("CameraGroup").AddComponent<CinemachineTargetGroup>();
		script.menuMusic = new AudioClip { name = "menuMusic" };
		script.gameMusic = new AudioClip { name = "gameMusic" };
		script.sndKnock = new AudioClip[] { new AudioClip { name = "knock" } };
		script.rotateRefShader = Shader.Find("RotateReflection");
		script.rotateRefShaderTransp = Shader.Find("RotateReflectionTransparent");
		script.polarizedMaterial = new Material(Shader.Find("Polarized")) { name = "polarized" };
		script.cubemapGame = new Cubemap { name = "cubemapGame" };
		script.cubemapGameMatt = new Cubemap { name = "cubemapGameMatt" };
		script.cubemapGarage = new Cubemap { name = "cubemapGarage" };
		script.glossyColors = Palette(8, 0.9f);
		script.satinColors = Palette(5, 0.6f);
		script.neonColors = Palette(5, 1f);
		script.polarizedColors = new Gradient[2];
		for (int i = 0; i < 2; i++) {
			script.polarizedColors[i] = new Gradient();
			script.polarizedColors[i].colorKeys = new GradientColorKey[] { new GradientColorKey(Palette(2, 1f)[i], 0f), new GradientColorKey(Palette(2, 1f)[1 - i], 1f) };
		}
	}

	static Color[] Palette (int count, float brightness) {
		Color[] colors = new Color[count];
		for (int i = 0; i < count; i++) colors[i] = new Color(brightness * i / count, brightness * (count - i) / count, brightness * 0.5f);
		return colors;
	}

	static GameObject Prefab (string path) {
		if (path == "Prefabs/Garage") return GaragePrefab();
		if (path == "Prefabs/Game") return GamePrefab();
		if (path == "Cars/DefaultCar") return DefaultCar();
		if (path.StartsWith("Cars/car_")) return Car(int.Parse(path.Substring("Cars/car_".Length)));
		if (path.StartsWith("Wheels/wheel_")) {
			GameObject wheel = new GameObject(path.Substring("Wheels/".Length));
			Add<SkinnedMeshRenderer>(wheel, "Wheel2").localBounds = new Bounds { extents = new Vector3(0.33f, 0.33f, 0.12f) };
			return wheel;
		}
		return null;
	}

	static GameObject GaragePrefab () {
		GameObject garage = new GameObject("Garage");
		garage.AddComponent<Garage>();
		Add<tk2dTextMesh>(garage, "money");
		Add<tk2dTextMesh>(Hidden(Part(garage, "tutorial", typeof(Tutorial))), "text");
		GameObject raceInfo = Hidden(Part(garage, "raceInfo"));
		foreach (string text in new[] { "race", "length", "opponent" }) Add<tk2dTextMesh>(raceInfo, text);
		GameObject map = Hidden(Part(garage, "map"));
		foreach (string item in new[] { "tier1", "tier2", "tier3", "tier4", "tier5", "easy", "medium", "hard" }) {
			GameObject mapItem = Part(map, item, typeof(MapItem), typeof(tk2dAlphaControl));
			Add<tk2dSprite>(mapItem, "badge");
			Add<tk2dSprite>(mapItem, "glow");
			Part(mapItem, "particles");
		}
		return garage;
	}

	static GameObject DefaultCar () {
		GameObject car = new GameObject("DefaultCar");
		car.AddComponent<Rigidbody>().mass = 1200f;
		RCC_CarControllerV3 controller = car.AddComponent<RCC_CarControllerV3>();
		car.AddComponent<MyCarController>();
		car.AddComponent<EasySuspension>();
		Part(car, "Chassis");
		RCC_WheelCollider[] colliders = new RCC_WheelCollider[4];
		Transform[] models = new Transform[4];
		string[] wheels = { "FL", "FR", "RL", "RR" };
		for (int i = 0; i < 4; i++) {
			colliders[i] = Part(car, "Wheel Colliders/Wheel_" + wheels[i], typeof(WheelCollider), typeof(RCC_WheelCollider)).GetComponent<RCC_WheelCollider>();
			models[i] = Part(car, "Wheel Models/" + wheels[i], typeof(MeshRenderer)).transform;
		}
		controller.FrontLeftWheelCollider = colliders[0];
		controller.FrontRightWheelCollider = colliders[1];
		controller.RearLeftWheelCollider = colliders[2];
		controller.RearRightWheelCollider = colliders[3];
		controller.FrontLeftWheelTransform = models[0];
		controller.FrontRightWheelTransform = models[1];
		controller.RearLeftWheelTransform = models[2];
		controller.RearRightWheelTransform = models[3];
		return car;
	}

	// Its tier from the car's place in CommonScript.carIDs, 1 to 5.
	static GameObject Car (int id) {
		GameObject car = new GameObject("car_" + id);
		car.AddComponent<CarSetup>().tier = 1 + Array.IndexOf(CommonScript.i.carIDs, id) * 5 / CommonScript.i.carIDs.Length;
		Add<MeshRenderer>(car, "body_paint").sharedMaterial = new Material(Shader.Find("Standard")) { name = "body" };
		Add<MeshRenderer>(car, "glass").sharedMaterial = new Material(Shader.Find("Standard")) { name = "glass" };
		Part(car, "interior");
		Part(car, "Collider", typeof(Collider));
		Part(car, "hub_PL").transform.localPosition = new Vector3(-0.8f, 0.3f, 1.3f);
		Part(car, "hub_PP").transform.localPosition = new Vector3(0.8f, 0.3f, 1.3f);
		Part(car, "hub_ZL").transform.localPosition = new Vector3(-0.8f, 0.3f, -1.3f);
		Part(car, "hub_ZP").transform.localPosition = new Vector3(0.8f, 0.3f, -1.3f);
		return car;
	}

	static GameObject GamePrefab () {
		GameObject game = new GameObject("Game");
		Game script = game.AddComponent<Game>();
		game.AddComponent<CinemachineTargetGroup>();
		game.AddComponent<PrefabLightmapData>();
		script.perfectColor = Color.green;
		script.goodColor = new Color(1f, 0.65f, 0f);
		script.overRevColor = Color.red;
		Part(game, "Camera", typeof(Camera), typeof(CinemachineBrain));
		Part(game, "enemyCameraTarget");
		Part(game, "playerSpawn").transform.localPosition = new Vector3(-2f, 0f, 0f);
		Part(game, "enemySpawn").transform.localPosition = new Vector3(2f, 0f, 0f);
		Part(game, "playerSpawn").transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		Part(game, "enemySpawn").transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		Part(game, "start");
		Part(game, "1_4").transform.localPosition = new Vector3(0f, 0f, -402.34f);
		Part(game, "1_2").transform.localPosition = new Vector3(0f, 0f, -804.67f);
		for (int i = 1; i <= 5; i++) Add<CinemachineVirtualCamera>(Part(game, "CM vcam" + i, typeof(CinemachineBasicMultiChannelPerlin)), "").m_Lens.FieldOfView = 43.8f;

		GameObject middle = Part(game, "tk2dCamera/Anchor (MiddleCenter)");
		Hidden(Part(middle, "start seq"));
		Part(middle, "fade", typeof(tk2dAlphaControl), typeof(tk2dSprite));
		Add<tk2dTextMesh>(middle, "startCounter");
		GameObject lower = Part(game, "tk2dCamera/Anchor (LowerCenter)");
		foreach (string button in new[] { "GearUP", "GearDown", "Gas" }) Part(lower, button, typeof(tk2dSprite));
		GameObject dashboard = Part(lower, "Dashboard");
		GameObject status = Part(dashboard, "rpmStatusLabel", typeof(AnimatedUI), typeof(tk2dAlphaControl));
		Add<tk2dTextMesh>(status, "txt1");
		Add<tk2dTextMesh>(status, "txt2");
		Add<tk2dSprite>(status, "glow");
		Part(dashboard, "needle");
		Add<tk2dSprite>(dashboard, "shiftLight");
		Hidden(Part(dashboard, "perfectEffect", typeof(tk2dSprite)));
		Part(dashboard, "RPM_GREEN/DepthMask");
		Part(dashboard, "RPM_ORANGE/DepthMask");
		Add<tk2dTextMesh>(dashboard, "SpeedLabel");
		Add<tk2dSprite>(dashboard, "TC");
		GameObject pause = Hidden(Part(lower, "PauseMenu"));
		foreach (string button in new[] { "btnContinue", "btnRestart", "btnGarage" }) Part(pause, button, typeof(tk2dSprite));
		Add<tk2dTextMesh>(pause, "btnSounds/ButtonGraphic/Text");
		Add<tk2dTextMesh>(pause, "btnMusic/ButtonGraphic/Text");
		GameObject result = Hidden(Part(lower, "ResultScreen", typeof(Result)));
		foreach (string text in new[] { "result", "playerTime", "enemyTime", "maxSpeed", "acc1", "acc2", "shifts", "start", "money" }) Add<tk2dTextMesh>(result, text);
		Add<tk2dTextMesh>(Hidden(Part(game, "tk2dCamera/Anchor (LowerLeft)/tutorial_1", typeof(Tutorial))), "text");
		Hidden(Part(game, "tk2dCamera/Anchor (MiddleLeft)/BTN_NOS/SpriteGlow", typeof(tk2dSprite)));
		Add<tk2dTextMesh>(game, "tk2dCamera/Anchor (UpperRight)/time");
		Add<tk2dClippedSprite>(game, "tk2dCamera/Anchor (UpperCenter)/RaceProgress/trackProgress1");
		Add<tk2dClippedSprite>(game, "tk2dCamera/Anchor (UpperCenter)/RaceProgress/trackProgress2");

		Part(game, "scenery/lamps", typeof(DisableWhenLow));
		GameObject grouped = Part(game, "scenery/track", typeof(GroupToMesh));
		for (int i = 0; i < 4; i++) {
			GameObject piece = Part(grouped, "piece" + i, typeof(MeshFilter), typeof(MeshRenderer));
			piece.transform.localPosition = new Vector3(0f, 0f, -100f * i);
			piece.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "piece" + i };
			piece.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = i % 2 == 0 ? "asphalt" : "grass" };
		}
		return game;
	}
}
