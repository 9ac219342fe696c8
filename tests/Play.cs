using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts level 1 of the example's scene through the engine's host entry, from cleared
/// PlayerPrefs, and reads the game's log.
/// </summary>
public abstract class Play {
	protected readonly StringWriter log = new StringWriter();

	protected Play() : this(false) {
	}

	protected Play(bool mouse) {
		Console.SetOut(log);
		Scene.Setup(mouse);
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		Engine.Tilt(Vector3.zero);
		Engine.Start(1);
	}

	protected static GameObject Hornet {
		get { return GameObject.Find("Hornet"); }
	}

	protected static T On<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent<T>();
	}

	protected static GameObject[] All<T>() where T : Component {
		return Engine.objects.Where(go => go.GetComponent<T>() != null).ToArray();
	}

	protected static Collider AttackTrigger {
		get { return Hornet.GetComponentsInChildren<AttackCS>()[0].GetComponent<Collider>(); }
	}

	protected static Drawn Shown(string script, string style) {
		return Engine.drawn.FirstOrDefault(d => d.script == script && d.style == style);
	}

	// Clicks the centre of a button that the last frame drew, then runs the frame that takes it
	// and the one that draws what follows.
	protected static void Press(string script, string style) {
		Rect r = Shown(script, style).rect;
		Engine.Click(r.x + r.width / 2, r.y + r.height / 2);
		Engine.Frame();
		Engine.Frame();
	}

	// Moves an object and runs a few frames, so that the physics steps see it there.
	protected static void Put(GameObject go, Vector3 position) {
		go.transform.position = position;
		Engine.Run(0.1f);
	}

	protected bool Logged(string line) {
		return log.ToString().Split('\n').Any(l => l.Trim() == line);
	}

	// Sends the flying predators far off, so that none hunts the hornet in a long test.
	protected static void Calm() {
		int i = 0;
		foreach(GameObject hunter in All<Preditor>()) {
			hunter.transform.position = new Vector3(3000 + 10 * i++, 40, 3000);
		}
	}
}
