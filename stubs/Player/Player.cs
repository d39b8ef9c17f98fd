// Stand-in for the Unity player: takes the device settings as arguments, loads the scene "Loading" built from
// blank placeholders, runs frames of 1/60 s and takes typed commands, one a line, until the input ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player {

	public static int Main (string[] args) {
		PlayerPrefs.file = "PlayerPrefs.txt";
		for (int i = 0; i < args.Length; i += 2) {
			string value = i + 1 < args.Length ? args[i + 1] : "";
			switch (args[i]) {
				case "--prefs": PlayerPrefs.file = value; break;
				case "--gpu": SystemInfo.graphicsDeviceName = value; break;
				case "--memory": SystemInfo.systemMemorySize = int.Parse(value); break;
				case "--screen":
					Screen.width = int.Parse(value.Split('x')[0]);
					Screen.height = int.Parse(value.Split('x')[1]);
					break;
				case "--dpi": Screen.dpi = float.Parse(value, CultureInfo.InvariantCulture); break;
				case "--language": Application.systemLanguage = Enum.Parse<SystemLanguage>(value); break;
				default:
					Console.Error.WriteLine("usage: Player [--prefs FILE] [--gpu NAME] [--memory MB] [--screen WxH] [--dpi N] [--language English]");
					return 2;
			}
		}
		Placeholders.Register();
		Engine.LoadScene("Loading");
		string line;
		while ((line = Console.ReadLine()) != null) Command(line);
		return 0;
	}

	public static void Command (string line) {
		string[] words = line.Trim().Split(' ', 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0]) {
			case "wait":
				for (int frames = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) * 60f); frames > 0; frames--) Engine.Frame();
				break;
			case "key": Engine.PressKey(Enum.Parse<KeyCode>(rest)); break;
			case "tap": Engine.Tap(); break;
			case "click": Click(rest.Substring(0, rest.LastIndexOf(' ')), rest.Substring(rest.LastIndexOf(' ') + 1)); break;
			case "background":
				foreach (MonoBehaviour b in Engine.Behaviours()) Engine.Message(b, "OnApplicationPause", true);
				break;
			case "show": Show(rest); break;
			case "": break;
			default: Console.WriteLine("unknown command: " + line); break;
		}
	}

	// What a 2D Toolkit button does: calls the public method on the components of the active object.
	static void Click (string path, string method) {
		GameObject go = GameObject.Find(path);
		if (go == null) {
			Console.WriteLine("no active object " + path);
			return;
		}
		foreach (Component c in go.GetComponents()) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
			if (m == null) continue;
			object result = m.Invoke(c, null);
			if (m.ReturnType != typeof(void)) Console.WriteLine(result);
			return;
		}
		Console.WriteLine("no method " + method + " on " + path);
	}

	static void Show (string path) {
		IEnumerable<tk2dTextMesh> texts = Engine.Behaviours().OfType<tk2dTextMesh>();
		if (path != "") {
			GameObject go = GameObject.Find(path);
			if (go == null) {
				Console.WriteLine("no active object " + path);
				return;
			}
			texts = go.transform.GetComponentsInChildren<tk2dTextMesh>();
			foreach (Component c in go.GetComponents())
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					Console.WriteLine(c.GetType().Name + "." + f.Name + " = " + Describe(f.GetValue(c)));
		}
		foreach (tk2dTextMesh text in texts) Console.WriteLine(PathOf(text.transform) + ": " + text.text.Replace("\n", "\\n"));
	}

	static string Describe (object value) {
		if (value is Array array) return "[" + string.Join(", ", array.Cast<object>().Select(Describe)) + "]";
		if (value is UnityEngine.Object o) return o == null ? "null" : o.name;
		return value?.ToString() ?? "null";
	}

	static string PathOf (Transform t) {
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
