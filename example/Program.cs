using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays the host's part: starts level 1 and feeds the commands typed on standard input, one a
/// line, as the device's input for the next frame.
/// </summary>
public static class Program {
	const string Usage = "usage: wait S | click X Y | touch Y | tilt X Y Z | mouse B | scroll D | look DX DY | key K | gui | objects";

	public static void Main(string[] args) {
		Scene.Setup(args.Length > 0 && args[0] == "mouse");
		Engine.Start(1);
		string line;
		while(!Engine.hasQuit && (line = Console.ReadLine()) != null) {
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length > 0 && !Run(words)) {
				Console.WriteLine(Usage);
			}
		}
	}

	static float Number(string[] words, int index) {
		return float.Parse(words[index], CultureInfo.InvariantCulture);
	}

	static bool Run(string[] words) {
		try {
			switch(words[0]) {
			case "wait":
				Engine.Run(Number(words, 1));
				return true;
			case "click":
				Engine.Click(Number(words, 1), Number(words, 2));
				return true;
			case "touch":
				Engine.Touch(Number(words, 1));
				return true;
			case "tilt":
				Engine.Tilt(new Vector3(Number(words, 1), Number(words, 2), Number(words, 3)));
				return true;
			case "mouse":
				Engine.MouseButton((int)Number(words, 1));
				return true;
			case "scroll":
				Engine.Scroll(Number(words, 1));
				return true;
			case "look":
				Engine.Look(Number(words, 1), Number(words, 2));
				return true;
			case "key":
				KeyCode key;
				if(!Enum.TryParse(words[1], out key)) {
					return false;
				}
				Engine.Key(key);
				return true;
			case "gui":
				foreach(Drawn item in Engine.drawn) {
					Console.WriteLine(item);
				}
				return true;
			case "objects":
				foreach(GameObject go in Engine.objects) {
					Transform parent = go.transform.parent;
					Console.WriteLine(go.name + " [" + go.tag + "] " + go.transform.position + (parent == null ? string.Empty : " in " + parent.name));
				}
				return true;
			}
		} catch(FormatException) {
		} catch(IndexOutOfRangeException) {
		}
		return false;
	}
}
