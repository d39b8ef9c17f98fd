using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the Player does: its placeholders, its commands.
static class Session {
	public const string Lower = "Game(Clone)/tk2dCamera/Anchor (LowerCenter)/";

	public static void Boot (string prefs = null, string gpu = "Adreno (TM) 640", int memory = 4096, int height = 720, SystemLanguage language = SystemLanguage.English, float dpi = 320) {
		PlayerPrefs.file = prefs;
		SystemInfo.graphicsDeviceName = gpu;
		SystemInfo.systemMemorySize = memory;
		// The width is reset on every Boot, so a LOW boot's 640 never carries over.
		Screen.width = 1280;
		Screen.height = height;
		Screen.dpi = dpi;
		Application.systemLanguage = language;
		Engine.Reset();
		// A fixed seed repeats opponent choices and race results.
		Random.InitState(1);
		Placeholders.Register();
		Engine.LoadScene("Loading");
		// Two seconds take the loading screen through to the garage.
		Do("wait 2");
	}

	public static string NewPrefs () {
		// GetTempFileName creates the file. Deleting it leaves a unique path with no save, so the
		// next Boot is a first run.
		string prefs = System.IO.Path.GetTempFileName();
		System.IO.File.Delete(prefs);
		return prefs;
	}

	public static void Do (params string[] commands) {
		foreach (string command in commands) Player.Command(command);
	}

	public static string Text (string path) {
		return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	// From the map to the start line, the intro skipped.
	public static Game Race (string item = "tier1") {
		Do("click " + item + " OnClicked", "click Garage(Clone) RaceClicked", "wait 0.5", "tap", "wait 1");
		return CommonScript.i.gameScript;
	}

	// Revs once, then holds the gas from wait seconds until past the lights.
	public static void Lights (string wait = "3.2") {
		// The default 3.2 s gives a perfect start.
		Do("click Game(Clone) GasPressed", "click Game(Clone) GasReleased", "wait " + wait, "click Game(Clone) GasPressed", "wait 1.5");
	}
}
