/*
 * Boots the game through Session with a chosen language, GPU, memory and screen, then checks what
 * start-up leaves behind. It covers the loading text and the hand-over to Common, and the values
 * the first run writes to PlayerPrefs. It also covers the quality level, which is picked once and
 * then kept, the garage money and paint, and map items driven by career progress. The last test
 * checks that save data survives a second Boot. Tests that need persistence get a fresh prefs path
 * from Session.NewPrefs, boot twice on it and delete the file at the end.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests {

	[Fact]
	public void LoadingShowsItsTextInTheSystemLanguageThenOpensTheGame () {
		// Boot has already loaded Loading and waited 2 seconds, so Loading is loaded again here to
		// read its German text before the scene hands over.
		Session.Boot(language: SystemLanguage.German);
		Engine.LoadScene("Loading");
		Assert.Equal("Laden...", Session.Text("Loading/txtLoading"));
		// A tenth of a second is enough for Loading to remove itself and leave Common in place.
		Session.Do("wait 0.1");
		Assert.Null(GameObject.Find("Loading"));
		Assert.NotNull(GameObject.Find("Common"));
	}

	[Fact]
	public void FirstRunMakesTheSaveAndOpensTheGarageWithMenuMusic () {
		Session.Boot();
		Assert.Equal(800, PlayerPrefs.GetInt("playerMoney"));
		// The bitwise AND equals 1 only if every one of the four stored values has its lowest bit
		// set, so one assert covers music, sounds, km/h and ownership of car 0.
		Assert.Equal(1, PlayerPrefs.GetInt("music") & PlayerPrefs.GetInt("sounds") & PlayerPrefs.GetInt("kmh") & PlayerPrefs.GetInt("carData[0].owned"));
		Assert.Equal(7, PlayerPrefs.GetInt("carData[0].colorID"));
		// Car 16 starts with tyre level 0 buyable and level 1 locked, so the first run stores a
		// state for each upgrade level, not just for each upgrade.
		Assert.Equal((int)UPGRADE_STATE.BUY, PlayerPrefs.GetInt("carData[16].upgrade[UPGRADE.TYRES][0]"));
		Assert.Equal((int)UPGRADE_STATE.LOCKED, PlayerPrefs.GetInt("carData[16].upgrade[UPGRADE.TYRES][1]"));
		Assert.Equal(QUALITY.HIGH, CommonScript.i.quality);
		Assert.False(CommonScript.i.objLoading.activeSelf);
		Assert.NotNull(GameObject.Find("Garage(Clone)"));
		Assert.Equal("menuMusic", CommonScript.i.audioSource[0].clip.name);
		Assert.True(CommonScript.i.audioSource[0].isPlaying);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Each row gives GPU name, system memory, screen height and the expected quality. An Adreno
	/// 640 drops to LOW with 1024 MB or with a 320-pixel screen, so a strong GPU alone is not
	/// enough.
	/// </summary>
	[Theory]
	[InlineData("Adreno (TM) 320", 4096, 720, QUALITY.LOW)]
	[InlineData("Adreno (TM) 640", 4096, 720, QUALITY.HIGH)]
	[InlineData("Mali-G76", 4096, 720, QUALITY.HIGH)]
	[InlineData("PowerVR SGX 544", 4096, 720, QUALITY.LOW)]
	[InlineData("PowerVR Rogue GE8320", 4096, 720, QUALITY.HIGH)]
	[InlineData("Some GPU", 4096, 720, QUALITY.LOW)]
	[InlineData("Adreno (TM) 640", 1024, 720, QUALITY.LOW)]
	[InlineData("Adreno (TM) 640", 4096, 320, QUALITY.LOW)]
	public void QualityIsDecidedOnceByGpuMemoryAndScreen (string gpu, int memory, int height, QUALITY quality) {
		string prefs = Session.NewPrefs();
		Session.Boot(prefs, gpu, memory, height, dpi: 500);
		Assert.Equal(quality, CommonScript.i.quality);
		// Boot always sets the width to 1280, so the width read here is the one the game chose:
		// 640 for LOW, 1280 for HIGH.
		Assert.Equal(quality == QUALITY.LOW ? 640 : 1280, Screen.width);
		// The second Boot uses the same prefs with a weak GPU, little memory, a short screen and a
		// lower dpi. The quality must not change, so the first decision is kept rather than made
		// again.
		Session.Boot(prefs, "Adreno (TM) 320", 1024, 320, dpi: 200);
		Assert.Equal(quality, CommonScript.i.quality);
		File.Delete(prefs);
	}

	[Fact]
	public void GarageShowsMoneyAndTheCarInItsSavedPaint () {
		Session.Boot();
		Assert.Equal("$800", Session.Text("Garage(Clone)/money"));
		Renderer paint = GameObject.Find("Garage(Clone)/DefaultCar(Clone)/NewChassis/body_paint").GetComponent<Renderer>();
		Assert.Equal(CommonScript.i.glossyColors[7], paint.material.color);
		// Keypad0 makes the garage add 100,000, so $800 becomes $100,800 after the label
		// refreshes.
		Session.Do("key Keypad0", "wait 0.1");
		Assert.Equal("$100,800", Session.Text("Garage(Clone)/money"));
	}

	[Fact]
	public void MapItemsFollowCareerProgressAndOpenTheRaceInfo () {
		string prefs = Session.NewPrefs();
		Session.Boot(prefs);
		// Progress is changed and saved, then the game is booted again on the same prefs, so the
		// map is built from the saved value rather than updated live.
		CommonScript.i.careerProgress = 5;
		CommonScript.i.SavePlayerData();
		Session.Boot(prefs);
		File.Delete(prefs);
		Transform map = GameObject.Find("Garage(Clone)/map").transform;
		Assert.False(map.Find("tier1/particles").gameObject.activeSelf);
		Assert.Equal(0.25f, map.Find("tier3/badge").GetComponent<tk2dSprite>().color.r);
		Assert.Equal(0.5f, map.Find("tier3").localScale.x);
		Assert.False(map.Find("tier3/particles").gameObject.activeSelf);
		Assert.Equal(1f, map.Find("tier2/glow").GetComponent<tk2dSprite>().color.a);
		Assert.Equal(0.2f, map.Find("tier1/badge").GetComponent<tk2dSprite>().color.a);
		Assert.Equal(0.6f, map.Find("tier3/glow").GetComponent<tk2dSprite>().color.a);
		Assert.True(GameObject.Find("Garage(Clone)/tutorial").activeSelf);
		// Clicks on tier1 and tier3 open no race info at progress 5. Only tier2 opens it, and
		// opening it also removes the tutorial.
		Session.Do("click tier1 OnClicked", "click tier3 OnClicked");
		Assert.Null(GameObject.Find("Garage(Clone)/raceInfo"));
		Session.Do("click tier2 OnClicked");
		Assert.Equal("TIER 2", Session.Text("Garage(Clone)/raceInfo/race"));
		Assert.Equal("1/4 MILE", Session.Text("Garage(Clone)/raceInfo/length"));
		Assert.Equal("Greg", Session.Text("Garage(Clone)/raceInfo/opponent"));
		Assert.Null(GameObject.Find("Garage(Clone)/tutorial"));
		// Choosing hard while raceInfo is open switches to a quick race at raceTier 3 and relabels
		// the same panel.
		Session.Do("click hard OnClicked");
		Assert.Equal(RaceType.QUICK_RACE, CommonScript.i.raceType);
		Assert.Equal(3, CommonScript.i.raceTier);
		Assert.Equal("HARD", Session.Text("Garage(Clone)/raceInfo/race"));
		// RaceClicked goes to the garage object itself. After 0.1 s the garage clone is gone and
		// the game clone exists.
		Session.Do("click Garage(Clone) RaceClicked", "wait 0.1");
		Assert.NotNull(GameObject.Find("Game(Clone)"));
		Assert.Null(GameObject.Find("Garage(Clone)"));
	}

	[Fact]
	public void SaveLastsFromOneRunToTheNext () {
		string prefs = Session.NewPrefs();
		Session.Boot(prefs);
		CommonScript common = CommonScript.i;
		common.playerMoney = 4321;
		common.careerProgress = 7;
		common.carSelected = 2;
		common.kmh = false;
		common.carData[2].owned = true;
		common.carData[2].colorType = ColorType.NEON;
		common.carData[2].colorID = 3;
		common.carData[2].upgrade[UPGRADE.GEARBOX][1] = UPGRADE_STATE.EQUIPPED;
		// Both saves run before rebooting on the same prefs. The reloaded state must match field
		// for field, down to one gearbox level of car 2.
		common.SaveSettings();
		common.SaveGameData();
		Session.Boot(prefs);
		common = CommonScript.i;
		Assert.Equal(new[] { 4321, 7, 2 }, new[] { common.playerMoney, common.careerProgress, common.carSelected });
		Assert.False(common.kmh);
		Assert.True(common.carData[2].owned);
		Assert.Equal(ColorType.NEON, common.carData[2].colorType);
		Assert.Equal(3, common.carData[2].colorID);
		Assert.Equal(UPGRADE_STATE.EQUIPPED, common.carData[2].upgrade[UPGRADE.GEARBOX][1]);
		// The label shows the reloaded money with a thousands separator.
		Assert.Equal("$4,321", Session.Text("Garage(Clone)/money"));
		File.Delete(prefs);
	}
}
