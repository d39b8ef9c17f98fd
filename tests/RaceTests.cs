/*
 * Drives whole races through Session commands: choosing a map item, starting at the lights,
 * shifting, using nitro, reaching the result screen, pausing and retrying. Car and Paint are small
 * lookups into a car's hierarchy. DriveToResult steps the race at 0.0167 s a frame and sends
 * GearUp whenever the needle position is 2 and no gear change is under way. Expected values are
 * read from CommonScript.i, from the live car controllers and from the tk2d text meshes that
 * Session.Text returns.
 */
using UnityEngine;
using Xunit;

public class RaceTests {

	static Transform Car (MyCarController car, string path) {
		return car.transform.Find(path);
	}

	static Color Paint (MyCarController car) {
		return Car(car, "NewChassis/body_paint").GetComponent<Renderer>().material.color;
	}

	// Shifts up each time the needle is in the green zone, until the result screen opens.
	static bool DriveToResult (Game game) {
		bool slowMotion = false;
		// The loop ends at the result screen or after 6000 frames of 0.0167 s, about 100 seconds
		// of game time, so a race that never finishes cannot hang the test.
		for (int frame = 0; frame < 6000 && GameObject.Find(Session.Lower + "ResultScreen") == null; frame++) {
			if (game.GetNeedlePosition() == 2 && !game.playerScript.carController.changingGear) Session.Do("click Game(Clone) GearUp");
			// A timeScale of exactly 0.2 counts as slow motion. The |= keeps the flag true once it
			// is seen, since the scale is back at 1 when the result shows.
			slowMotion |= Time.timeScale == 0.2f;
			Session.Do("wait 0.0167");
		}
		return slowMotion;
	}

	[Fact]
	public void CareerAndQuickRacesSetUpThePlayerAndTheOpponent () {
		Session.Boot();
		CarData data = CommonScript.i.carData[0];
		data.upgrade[UPGRADE.ENGINE][0] = UPGRADE_STATE.EQUIPPED;
		data.upgrade[UPGRADE.NITRO][0] = UPGRADE_STATE.EQUIPPED;
		Game game = Session.Race("tier1");
		Enemy enemy = CommonScript.i.careerConfig.careerSet[0].enemy[0];
		RCC_CarControllerV3 player = game.playerScript.carController, opponent = game.enemyScript.carController;
		// The expected torque is written as arithmetic on base 300 with engine and nitro level 0
		// equipped. The tolerance of 3 decimal places absorbs float error.
		Assert.Equal(300f * 1.02f + 3f, player.engineTorque, 3);
		Assert.True(player.useNOS);
		Assert.Equal(45f, player.NoSConsumption);
		Assert.Equal(CommonScript.i.glossyColors[7], Paint(game.playerScript));
		Assert.Equal(enemy.torque, opponent.engineTorque);
		Assert.Equal(enemy.grip, opponent.RearLeftWheelCollider.wheelCollider.forwardFriction.stiffness);
		Assert.Equal(1300f, game.enemyScript.rb.mass);
		Assert.Equal(CommonScript.i.glossyColors[enemy.colorID], Paint(game.enemyScript));
		// The opponent's CarSetup must be the very component of the prefab loaded from
		// Cars/car_<id>, where enemy.carType is a 1-based index into carIDs.
		Assert.Same(((GameObject)Resources.Load("Cars/car_" + CommonScript.i.carIDs[enemy.carType - 1])).GetComponent<CarSetup>(), game.enemyScript.carSetup);
		Assert.True(opponent.AI && opponent.automaticGear && !player.automaticGear);
		// The player's z plus its front offset being 0 places the front of the car exactly at z =
		// 0 when the race is set up.
		Assert.Equal(0f, game.playerScript.transform.position.z + game.playerScript.GetFrontOffset(), 2);
		Assert.True(game.playerScript.freezPos && game.enemyScript.freezPos);

		// A second Boot resets car 0, so only the weight upgrade is equipped for the quick race.
		Session.Boot();
		CommonScript.i.carData[0].upgrade[UPGRADE.WEIGHT][0] = UPGRADE_STATE.EQUIPPED;
		game = Session.Race("easy");
		// For the easy item, the opponent is checked against scaled bases (1200 × 0.95 mass, 300 ×
		// 0.8 torque, grip 2) rather than a career enemy entry.
		Assert.Equal(1200f * 0.95f, game.enemyScript.rb.mass, 3);
		Assert.Equal(300f * 0.8f, game.enemyScript.carController.engineTorque, 3);
		Assert.Equal(2f, game.enemyScript.carController.RearLeftWheelCollider.wheelCollider.forwardFriction.stiffness);
		// The opponent's setup must come from one of the first three entries of carIDs.
		Assert.InRange(System.Array.FindIndex(CommonScript.i.carIDs, id => ((GameObject)Resources.Load("Cars/car_" + id)).GetComponent<CarSetup>() == game.enemyScript.carSetup), 0, 2);
	}

	/// <summary>
	/// Each row sets how the gas is handled after a single rev: pressed again after 3.2 s, after 3
	/// s, never (empty wait), or held throughout ("hold"). It also gives the expected verdict and
	/// whether bonusForce is granted.
	/// </summary>
	[Theory]
	[InlineData("3.2", "PERFECT_START", true)]
	[InlineData("3", "GOOD_START", true)]
	[InlineData("", "SLOW_START", false)]
	[InlineData("hold", "WHEELSPIN_START", false)]
	public void TheStartIsScoredByTheNeedleAtTheLights (string wait, string verdict, bool bonus) {
		Session.Boot();
		Game game = Session.Race();
		Assert.True(GameObject.Find(Session.Lower + "Dashboard").activeSelf);
		Assert.Equal("REV MORE", Session.Text(Session.Lower + "Dashboard/rpmStatusLabel/txt1"));
		Assert.Equal(LocalizationManager.i.GetText("TUTORIAL_3"), Session.Text("Game(Clone)/tk2dCamera/Anchor (LowerLeft)/tutorial_1/text"));
		Session.Do("click Game(Clone) GasPressed");
		// With "hold" the gas is never released. With an empty wait it is released and never
		// pressed again.
		if (wait != "hold") Session.Do("click Game(Clone) GasReleased");
		if (wait != "hold" && wait != "") Session.Do("wait " + wait, "click Game(Clone) GasPressed");
		// Up to 600 frames, about 10 seconds, are stepped until raceStarted turns true.
		for (int frame = 0; frame < 600 && !game.raceStarted; frame++) Session.Do("wait 0.0167");
		Assert.Equal(LocalizationManager.i.GetText(verdict), Session.Text(Session.Lower + "Dashboard/rpmStatusLabel/txt1"));
		Assert.Equal(bonus, game.playerScript.carController.bonusForce > 0f);
	}

	/// <summary>
	/// The wait after the lights before GearUp sets the verdict: 0.5 s is early, 2.6 s good, 2.75 s
	/// perfect and 4 s late. Only good and perfect grant bonusForce.
	/// </summary>
	[Theory]
	[InlineData("0.5", "EARLY_SHIFT")]
	[InlineData("2.6", "GOOD_SHIFT")]
	[InlineData("2.75", "PERFECT_SHIFT")]
	[InlineData("4", "LATE_SHIFT")]
	public void GearUpIsScoredByTheNeedleAndShifts (string wait, string verdict) {
		Session.Boot();
		Game game = Session.Race();
		Session.Lights();
		Session.Do("wait " + wait, "click Game(Clone) GearUp");
		Assert.Equal(LocalizationManager.i.GetText(verdict), Session.Text(Session.Lower + "Dashboard/rpmStatusLabel/txt1"));
		Assert.Equal(verdict == "PERFECT_SHIFT" || verdict == "GOOD_SHIFT", game.playerScript.carController.bonusForce > 0f);
		Session.Do("wait 0.5");
		// currentGear counts from 0, so one GearUp ends in gear 1 whatever the verdict.
		Assert.Equal(1, game.playerScript.carController.currentGear);
	}

	[Fact]
	public void GearDownNosAndTheDashboardFollowTheCar () {
		Session.Boot();
		CommonScript.i.carData[0].upgrade[UPGRADE.NITRO][0] = UPGRADE_STATE.EQUIPPED;
		Game game = Session.Race();
		Session.Lights();
		RCC_CarControllerV3 car = game.playerScript.carController;
		// Shifting up and then down returns the car to gear 0.
		Session.Do("wait 2.75", "click Game(Clone) GearUp", "wait 0.5", "click Game(Clone) GearDown", "wait 0.5");
		Assert.Equal(0, car.currentGear);
		// N is the keyboard route to nitro. Half a second in, boostInput is 2.5, the NOS glow and
		// the TC indicator are shown, and NoS has fallen into 70–90.
		Session.Do("click Game(Clone) GearUp", "wait 0.5", "key N", "wait 0.5");
		Assert.Equal(2.5f, car.boostInput);
		Assert.True(GameObject.Find("Game(Clone)/tk2dCamera/Anchor (MiddleLeft)/BTN_NOS/SpriteGlow").activeSelf);
		Assert.True(GameObject.Find(Session.Lower + "Dashboard/TC").activeSelf);
		Assert.InRange(car.NoS, 70f, 90f);
		// Releasing NOS brings rear grip back to 1, and GameObject.Find no longer sees the glow.
		Session.Do("click Game(Clone) NOSReleased");
		Assert.Equal(1f, car.RearLeftWheelCollider.wheelCollider.forwardFriction.stiffness);
		Assert.Null(GameObject.Find("Game(Clone)/tk2dCamera/Anchor (MiddleLeft)/BTN_NOS/SpriteGlow"));
		// Holding N for 2 more seconds drains NoS to 0 or below, and grip must still be 1
		// afterwards.
		Session.Do("key N", "wait 2");
		Assert.True(car.NoS <= 0f);
		Assert.Equal(1f, car.RearLeftWheelCollider.wheelCollider.forwardFriction.stiffness);
		// Speed is shown rounded with the n0 format, the timer is not empty, and the progress
		// bar's clip width lies between 0.05 and 0.5 after this short drive.
		Assert.Equal(car.speed.ToString("n0"), Session.Text(Session.Lower + "Dashboard/SpeedLabel"));
		Assert.NotEqual("", Session.Text("Game(Clone)/tk2dCamera/Anchor (UpperRight)/time"));
		Assert.InRange(GameObject.Find("Game(Clone)/tk2dCamera/Anchor (UpperCenter)/RaceProgress/trackProgress2").GetComponent<tk2dClippedSprite>().ClipRect.width, 0.05f, 0.5f);
	}

	[Fact]
	public void AWinPaysAndMovesTheCareerOnALossPaysNothing () {
		string prefs = Session.NewPrefs();
		Session.Boot(prefs);
		Game game = Session.Race();
		Session.Lights();
		// After a perfect start and shifts at needle position 2, the race ends in a win without
		// timeScale ever reaching 0.2.
		Assert.False(DriveToResult(game));
		Assert.Equal("YOU WIN", Session.Text(Session.Lower + "ResultScreen/result"));
		// The expected prize is 100, plus 50 per gear reached, plus another 100. Ending in gear 4
		// gives 100 + 200 + 100 = 400.
		int prize = 100 + 50 * game.playerScript.carController.currentGear + 100;
		Assert.Equal(CommonScript.i.GetMoneyString(prize), Session.Text(Session.Lower + "ResultScreen/money"));
		// The win is already saved: PlayerPrefs holds 800 plus the prize, and careerProgress went
		// from 0 to 1.
		Assert.Equal(800 + prize, PlayerPrefs.GetInt("playerMoney"));
		Assert.Equal(1, PlayerPrefs.GetInt("careerProgress"));
		Assert.Equal("PERFECT START", Session.Text(Session.Lower + "ResultScreen/start"));

		// Retry reloads the race, and the tap skips its intro as in Session.Race.
		Session.Do("click Game(Clone) RetryClicked", "wait 1", "tap", "wait 1");
		Session.Lights();
		// The player holds the gas without shifting after the lights, and 40 seconds later the
		// result is a loss.
		Session.Do("wait 40");
		Assert.Equal("YOU LOSE", Session.Text(Session.Lower + "ResultScreen/result"));
		Assert.Equal("$0", Session.Text(Session.Lower + "ResultScreen/money"));
		// A loss changes neither the money nor the career step won before.
		Assert.Equal(800 + prize, CommonScript.i.playerMoney);
		Assert.Equal(1, CommonScript.i.careerProgress);
		System.IO.File.Delete(prefs);
	}

	[Fact]
	public void ACarOfTierFourRacesTheHalfMileWithSlowMotionBeforeTheLine () {
		string prefs = Session.NewPrefs();
		Session.Boot(prefs);
		// Selecting car 12 and booting again on the same prefs makes the garage offer the easy
		// item as a half-mile race.
		CommonScript.i.carSelected = 12;
		CommonScript.i.SavePlayerData();
		Session.Boot(prefs);
		System.IO.File.Delete(prefs);
		Session.Do("click easy OnClicked");
		Assert.Equal("1/2 MILE", Session.Text("Garage(Clone)/raceInfo/length"));
		Game game = Session.Race("easy");
		Session.Lights();
		// DriveToResult must see timeScale 0.2 at some frame, and by the result the scale is back
		// at 1.
		Assert.True(DriveToResult(game));
		Assert.Equal(1f, Time.timeScale);
		// 804.67 m is half a mile, so the front of the car has gone past that distance along
		// negative z.
		Assert.True(game.playerScript.transform.position.z + game.playerScript.GetFrontOffset() < -804.67f);
		Assert.Equal("YOU WIN", Session.Text(Session.Lower + "ResultScreen/result"));
		// This quick-race win leaves careerProgress at 0.
		Assert.Equal(0, CommonScript.i.careerProgress);
	}

	[Fact]
	public void TheTestResultShowsOnR () {
		Session.Boot();
		Session.Race();
		// R opens the result screen straight from the start line, without driving, and it shows
		// fixed figures.
		Session.Do("key R", "wait 0.1");
		Assert.Equal("3/4", Session.Text(Session.Lower + "ResultScreen/shifts"));
		Assert.Equal("$1,390", Session.Text(Session.Lower + "ResultScreen/money"));
	}

	[Fact]
	public void PauseStopsTimeAndSavesTheSoundSettings () {
		Session.Boot();
		Game game = Session.Race();
		// Unity sends OnApplicationPause with false on resume, and that must not open the pause
		// menu.
		Engine.Message(game, "OnApplicationPause", false);
		Assert.Null(GameObject.Find(Session.Lower + "PauseMenu"));
		// Escape stops time and deactivates the player's audio object. Restart and garage buttons
		// stay hidden until tutorialCompleted1 is saved as true.
		Session.Do("key Escape", "wait 0.1");
		Assert.Equal(0f, Time.timeScale);
		Assert.False(game.playerAudioSource.activeSelf);
		Assert.Null(GameObject.Find(Session.Lower + "PauseMenu/btnRestart"));
		Assert.Null(GameObject.Find(Session.Lower + "PauseMenu/btnGarage"));
		Assert.Equal("SOUNDS: ON", Session.Text(Session.Lower + "PauseMenu/btnSounds/ButtonGraphic/Text"));
		// Toggling both settings writes 0 to the sounds and music prefs at once and silences music
		// source 0.
		Session.Do("click Game(Clone) SoundsClicked", "click Game(Clone) MusicClicked");
		Assert.Equal("SOUNDS: OFF", Session.Text(Session.Lower + "PauseMenu/btnSounds/ButtonGraphic/Text"));
		Assert.Equal("MUSIC: OFF", Session.Text(Session.Lower + "PauseMenu/btnMusic/ButtonGraphic/Text"));
		Assert.Equal(0, PlayerPrefs.GetInt("sounds") + PlayerPrefs.GetInt("music"));
		Assert.Equal(0f, CommonScript.i.audioSource[0].volume);
		Session.Do("key Escape", "wait 0.1");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find(Session.Lower + "PauseMenu"));
		// Going to the background pauses like Escape does. ContinueClicked followed by
		// PauseClicked ends paused again.
		Session.Do("background", "wait 0.1");
		Assert.Equal(0f, Time.timeScale);
		Session.Do("click Game(Clone) ContinueClicked", "click Game(Clone) PauseClicked");
		Assert.Equal(0f, Time.timeScale);

		// Retry builds a new Game, so gameScript is a different object and time runs at 1 again.
		Session.Do("click Game(Clone) RetryClicked", "wait 1");
		Assert.NotSame(game, CommonScript.i.gameScript);
		Assert.Equal(1f, Time.timeScale);
		CommonScript.i.SaveSetBool("tutorialCompleted1", true);
		Session.Do("click Game(Clone) PauseClicked");
		Assert.NotNull(GameObject.Find(Session.Lower + "PauseMenu/btnGarage"));
		Session.Do("click Game(Clone) GarageClicked", "wait 1");
		Assert.NotNull(GameObject.Find("Garage(Clone)"));
		Assert.Null(GameObject.Find("Game(Clone)"));
	}

	[Theory]
	[InlineData("Adreno (TM) 640")]
	[InlineData("Adreno (TM) 320")]
	public void TheCarTakesItsModelPaintLightsAndSuspension (string gpu) {
		Session.Boot(gpu: gpu);
		Game game = Session.Race();
		MyCarController car = game.playerScript;
		bool high = CommonScript.i.quality == QUALITY.HIGH;
		Assert.Null(Car(car, "Chassis"));
		// The front-left wheel collider lines up with its hub in x and sits 0.05 above it in y.
		Assert.Equal(Car(car, "NewChassis/hub_PL").position.x, Car(car, "Wheel Colliders/Wheel_FL").position.x, 3);
		Assert.Equal(Car(car, "NewChassis/hub_PL").position.y + 0.05f, Car(car, "Wheel Colliders/Wheel_FL").position.y, 3);
		Assert.Equal(0.33f, car.carController.FrontLeftWheelCollider.wheelCollider.radius);
		Assert.NotNull(car.carController.FrontLeftWheelTransform.Find("wheel_16(Clone)"));
		Assert.Null(Car(car, "NewChassis/interior"));
		Renderer body = Car(car, "NewChassis/body_paint").GetComponent<Renderer>();
		// Each SetColor call replaces the body shader by paint type and quality. GLOSSY also sets
		// _Matt, and SATIN uses the cubemapGameMatt cubemap.
		car.SetColor(ColorType.GLOSSY, 2);
		Assert.Equal(high ? "RotateReflection" : "Reflective/Diffuse Reflection Spec", body.material.shader.name);
		Assert.Equal(0.5f, body.material.GetFloat("_Matt"));
		car.SetColor(ColorType.SATIN, 1);
		Assert.Equal(high ? "RotateReflection" : "Legacy Shaders/Specular", body.material.shader.name);
		Assert.Equal(CommonScript.i.satinColors[1], body.material.color);
		Assert.Equal("cubemapGameMatt", body.material.GetTexture("_Cube").name);
		// POLARIZED adds a second material tinted from key 1 of the gradient while the shared
		// polarizedMaterial stays white. NEON goes back to a single material.
		car.SetColor(ColorType.POLARIZED, 1);
		Assert.Equal(2, body.materials.Length);
		Assert.Equal(CommonScript.i.polarizedColors[1].colorKeys[1].color, body.materials[1].color);
		Assert.Equal(Color.white, CommonScript.i.polarizedMaterial.color);
		car.SetColor(ColorType.NEON, 4);
		Assert.Single(body.materials);
		Assert.Equal(CommonScript.i.neonColors[4], body.material.color);
		Assert.Equal(high ? "RotateReflectionTransparent" : "Reflective/Diffuse Reflection Spec", Car(car, "NewChassis/glass").GetComponent<Renderer>().material.shader.name);
		// After L and KeypadPlus the low beams are on and the rear suspension target is 0.4.
		// KeypadMinus then gives 0.5 at the front.
		Session.Do("key L", "key KeypadPlus", "wait 0.1");
		Assert.True(car.carController.lowBeamHeadLightsOn);
		Assert.Equal(0.4f, car.carController.RearRightWheelCollider.wheelCollider.suspensionSpring.targetPosition, 3);
		Session.Do("key KeypadMinus", "wait 0.1");
		Assert.Equal(0.5f, car.carController.FrontRightWheelCollider.wheelCollider.suspensionSpring.targetPosition, 3);
	}

	[Fact]
	public void GameMusicFadesInAtTheStartAndTimeScaleIsSetAndReset () {
		Session.Boot();
		Session.Race();
		Session.Lights();
		AudioSource music = CommonScript.i.audioSource[0], sounds = CommonScript.i.audioSource[1];
		// After the lights, gameMusic has replaced menuMusic and faded in to about 0.3, checked to
		// one decimal.
		Assert.Equal("gameMusic", music.clip.name);
		Assert.Equal(0.3f, music.volume, 1);
		CommonScript.i.playSound(CommonScript.i.sndKnock[0], 1f);
		CommonScript.i.sounds = false;
		// With sounds off, playSound plays nothing, so only the first knock reaches source 1.
		CommonScript.i.playSound(CommonScript.i.sndKnock[0], 1f);
		Assert.Single(sounds.oneShots);
		// SetTimeScale changes the physics step as well: a scale of 0.5 gives a fixedDeltaTime of
		// 0.01.
		CommonScript.SetTimeScale(0.5f);
		Assert.Equal(0.01f, Time.fixedDeltaTime);
		CommonScript.ResetTimeScale();
		Assert.Equal(1f, Time.timeScale);
	}

	[Theory]
	[InlineData("Adreno (TM) 640")]
	[InlineData("Adreno (TM) 320")]
	public void SceneryPartsAreSetUpWhenTheRaceLoads (string gpu) {
		Session.Boot(gpu: gpu);
		Game game = Session.Race();
		// Lamps stay only on HIGH. The track object is gone after its pieces are merged into
		// grouped_mesh_1 (piece0 and piece2, asphalt) and grouped_mesh_2.
		Assert.Equal(CommonScript.i.quality == QUALITY.HIGH, game.transform.Find("scenery/lamps") != null);
		Assert.Null(game.transform.Find("scenery/track"));
		Mesh grouped = game.transform.Find("scenery/grouped_mesh_1").GetComponent<MeshFilter>().mesh;
		Assert.Equal(new[] { "piece0", "piece2" }, System.Array.ConvertAll(grouped.combined, c => c.mesh.name));
		Assert.Equal("asphalt", game.transform.Find("scenery/grouped_mesh_1").GetComponent<MeshRenderer>().material.name);
		Assert.NotNull(game.transform.Find("scenery/grouped_mesh_2"));
		// A grouping object with its own mesh, and a part with no renderer.
		GameObject track = new GameObject("track"), bare = new GameObject("bare"), piece = new GameObject("piece");
		track.transform.parent = new GameObject("group").transform;
		track.AddComponent<MeshFilter>();
		bare.transform.parent = piece.transform.parent = track.transform;
		bare.AddComponent<MeshFilter>();
		piece.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "piece" };
		piece.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "asphalt" };
		// GroupToMesh on track merges only piece, skipping bare, which has no renderer, and
		// track's own mesh. It puts grouped_mesh_1 under track's parent, group.
		track.AddComponent<GroupToMesh>();
		Assert.Equal(new[] { "piece" }, System.Array.ConvertAll(GameObject.Find("group/grouped_mesh_1").GetComponent<MeshFilter>().mesh.combined, c => c.mesh.name));
		WheelCollider wheel = game.playerScript.carController.FrontLeftWheelCollider.wheelCollider;
		Assert.Equal(30000f, wheel.suspensionSpring.spring, 0);
		Assert.Equal(4800f, wheel.suspensionSpring.damper, 0);
		// Traced: 300 × 9.81 / (0.5 × 30000) = 2943 / 15000 ≈ 0.196.
		Assert.Equal(300f * 9.81f / (0.5f * 30000f), wheel.suspensionDistance, 3);
	}
}
