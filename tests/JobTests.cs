/*
 * Drives the game from outside through the Play base, which clears PlayerPrefs and starts level 1
 * before each test. Each test feeds input through Engine (touch, tilt, wheel, mouse, keys, clicks
 * on drawn buttons) and advances time with Frame or Run. It then asserts on scene objects,
 * component fields, PlayerPrefs, time scale and the loaded level. Press and Put run frames after
 * acting, so asserts see the game's reaction. Calm moves predators far off before long runs, so
 * hunting cannot upset speed, health or larvae counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Uses the parameterless Play constructor, which passes false to Scene.Setup, unlike
/// MouseSchemeTests.
/// </summary>
public class TouchSchemeTests : Play {
	static float Marker {
		// World height of the SpeedMarker object, which the tests compare with the expected thrust
		// setting.
		get { return GameObject.Find("SpeedMarker").transform.position.y; }
	}

	[Fact]
	public void TouchSetsSpeedAndCalibratedTiltTurns() {
		Engine.Run(1);
		// One frame after a touch at 315, the marker must sit at 0.5 to three decimals.
		Engine.Touch(315);
		Engine.Frame();
		Assert.Equal(0.5f, Marker, 3);
		// Before calibration, a tilt of 0.1 on x must leave the heading at 0 after 0.2 s.
		Engine.Tilt(new Vector3(0.1f, 0, 0));
		Engine.Run(0.2f);
		Assert.Equal(0, Hornet.transform.eulerAngles.y, 3);
		// Levelling the device and then pressing the PlayerControlCS button makes the same tilt
		// turn the hornet to between 5 and 20 degrees.
		Engine.Tilt(Vector3.zero);
		Press("PlayerControlCS", "textGUIStyle");
		Engine.Tilt(new Vector3(0.1f, 0, 0));
		Engine.Run(0.2f);
		Assert.InRange(Hornet.transform.eulerAngles.y, 5, 20);
	}

	[Theory]
	[InlineData("KickCS", "attack_01")]
	[InlineData("StingCS", "attack_02")]
	public void AttackButtonArmsTheTriggerUntilTheAttackIsOver(string script, string clip) {
		// A frame must be drawn first, since Press looks the button up in the last frame's drawn
		// list.
		Engine.Frame();
		Assert.False(AttackTrigger.enabled);
		Press(script, "textGUIStyle");
		Assert.True(AttackTrigger.enabled);
		Assert.True(Hornet.GetComponent<Animation>().IsPlaying(clip));
		// After 2.5 s the attack is over, so the trigger is off again and the fly clip has taken
		// over.
		Engine.Run(2.5f);
		Assert.False(AttackTrigger.enabled);
		Assert.True(Hornet.GetComponent<Animation>().IsPlaying("fly"));
	}

	[Fact]
	public void KickNearTheLarvaeCarriesThem() {
		Engine.Frame();
		Press("KickCS", "textGUIStyle");
		// Moving the kicking hornet to (0, 30, 10) must parent the larvae to it and set captured,
		// while attack_01 keeps playing.
		Put(Hornet, new Vector3(0, 30, 10));
		Assert.Equal(Hornet.transform, GameObject.Find("Bee_larvae").transform.parent);
		Assert.True(On<Score>("Hornet").captured);
		Assert.True(Hornet.GetComponent<Animation>().IsPlaying("attack_01"));
	}

	[Fact]
	public void FullThrustSettlesIntoASpeedAndATurnKeepsTheHeight() {
		// Touch at 630, then calibrate, then calm the predators and let the speed settle for 12 s,
		// landing between 2.4 and 2.5 on z.
		Engine.Touch(630);
		Engine.Frame();
		Press("PlayerControlCS", "textGUIStyle");
		Calm();
		Engine.Run(12);
		Rigidbody body = Hornet.GetComponent<Rigidbody>();
		Assert.InRange(body.velocity.z, 2.4f, 2.5f);
		// A 0.2 tilt held for 0.9 s, then levelled for 5 s, must leave a heading of 85 to 95 and a
		// height of 29 to 31.
		Engine.Tilt(new Vector3(0.2f, 0, 0));
		Engine.Run(0.9f);
		Engine.Tilt(Vector3.zero);
		Engine.Run(5);
		// In the hornet's own axes the velocity must point straight ahead, within 0.01 sideways
		// and vertically and above 2 forward.
		Vector3 local = Hornet.transform.InverseTransformDirection(body.velocity);
		Assert.InRange(local.x, -0.01f, 0.01f);
		Assert.InRange(local.y, -0.01f, 0.01f);
		Assert.True(local.z > 2);
		Assert.InRange(Hornet.transform.eulerAngles.y, 85, 95);
		Assert.InRange(Hornet.transform.position.y, 29, 31);
	}
}

public class MouseSchemeTests : Play {
	/// <summary>
	/// Passes true to Scene.Setup, so these tests run with mouse input.
	/// </summary>
	public MouseSchemeTests() : base(true) {
	}

	[Fact]
	public void WheelRaisesThrustAndLeftClickAttacks() {
		// With no wheel input, 0.5 s gives a marker of 0.02 and a z speed of 0.08 to 0.1.
		Engine.Run(0.5f);
		Assert.Equal(0.02f, GameObject.Find("SpeedMarker").transform.position.y, 3);
		Assert.InRange(Hornet.GetComponent<Rigidbody>().velocity.z, 0.08f, 0.1f);
		// A wheel step of 0.3 lifts the marker from 0.02 to 0.05 in one frame, and 1 s later the z
		// speed is 0.22 to 0.24.
		Engine.Scroll(0.3f);
		Engine.Frame();
		Assert.Equal(0.05f, GameObject.Find("SpeedMarker").transform.position.y, 3);
		Engine.Run(1);
		Assert.InRange(Hornet.GetComponent<Rigidbody>().velocity.z, 0.22f, 0.24f);
		Assert.False(AttackTrigger.enabled);
		// Button 0 arms the trigger and plays attack_01 in the next frame, and button 1 plays
		// attack_02 within 0.1 s.
		Engine.MouseButton(0);
		Engine.Frame();
		Assert.True(AttackTrigger.enabled);
		Assert.True(Hornet.GetComponent<Animation>().IsPlaying("attack_01"));
		Engine.Run(1);
		Engine.MouseButton(1);
		Engine.Run(0.1f);
		Assert.True(Hornet.GetComponent<Animation>().IsPlaying("attack_02"));
	}

	[Fact]
	public void MovingTheMouseTurnsTheHornet() {
		// One frame after setting a heading of 90, the pitch must be zero.
		Hornet.transform.eulerAngles = new Vector3(0, 90, 0);
		Engine.Frame();
		Assert.Equal(0, Hornet.transform.eulerAngles.x, 2);
		// A horizontal look of 2 turns the heading from 90 to 120 in a single frame.
		Engine.Look(2, 0);
		Engine.Frame();
		Assert.Equal(120, Hornet.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void CameraEndsBehindAndAboveTheHornet() {
		Engine.Frame();
		// After a look of 6 and 3 s, the camera trails the hornet by about 10 on x, sits 4 to 6
		// above it, and lines up within 0.5 on z.
		Engine.Look(6, 0);
		Engine.Run(3);
		Vector3 hornet = Hornet.transform.position;
		Vector3 view = GameObject.Find("Main Camera").transform.position;
		Assert.InRange(hornet.x - view.x, 9.5f, 10.5f);
		Assert.InRange(view.y - hornet.y, 4, 6);
		Assert.InRange(view.z - hornet.z, -0.5f, 0.5f);
	}
}

public class ScoreTests : Play {
	[Fact]
	public void NestPaysForLarvaeAndSliversAndTheDropButtonDrops() {
		Engine.Frame();
		Score score = On<Score>("Hornet");
		// CaptureOther attaches the larvae directly; moving to (0, 30, 45) pays 3 food and clears
		// captured.
		score.CaptureOther(GameObject.Find("Bee_larvae"));
		Put(Hornet, new Vector3(0, 30, 45));
		Assert.Equal(3, score.food);
		Assert.False(score.captured);
		// At (20, 30, 0) the hornet picks up a spawned Sliver, which the same spot at (0, 30, 45)
		// turns into 13 cells.
		Put(Hornet, new Vector3(20, 30, 0));
		Assert.Equal("Sliver(Clone)", score.capturedGO.name);
		Put(Hornet, new Vector3(0, 30, 45));
		Assert.Equal(13, score.cells);
		Put(Hornet, new Vector3(-20, 30, 0));
		GameObject cell = score.capturedGO;
		Assert.Equal("Cell", cell.name);
		// The drop button releases the carried Cell and destroys it, which Unity's == reports as
		// null.
		Press("Score", "textGUIStyleDropVictim");
		Assert.False(score.captured);
		Assert.True(cell == null);
	}

	[Fact]
	public void LarvaeGrowOnFoodAndDieWithout() {
		Score score = On<Score>("Hornet");
		// Food is set before the first frame; the counts then go 1 kid with 1 food, then 2 with 0
		// food, then back to 1 once food is gone.
		score.food = 2;
		Engine.Frame();
		Calm();
		Engine.Run(10.2f);
		Assert.Equal(new[] { 1, 1 }, new[] { score.kids, score.food });
		Engine.Run(10);
		Assert.Equal(new[] { 2, 0 }, new[] { score.kids, score.food });
		// BestScore holds the peak of 2 kids.
		Assert.Equal(2, PlayerPrefs.GetInt("BestScore"));
		Engine.Run(10);
		Assert.Equal(1, score.kids);
	}

	[Fact]
	public void GateLoadsLevel2WithTheCountsAndTheCarriedObject() {
		Engine.Frame();
		Score score = On<Score>("Hornet");
		// The larvae is captured, and the counts and health are set, before entering the gate at
		// (0, 30, -30).
		score.CaptureOther(GameObject.Find("Bee_larvae"));
		score.cells = 12;
		score.food = 4;
		score.kids = 2;
		On<Health>("Hornet").curHealth = 70;
		Put(Hornet, new Vector3(0, 30, -30));
		Assert.Equal("Level2", Application.loadedLevelName);
		// Score is fetched again because Level2 has a new Hornet object.
		score = On<Score>("Hornet");
		Assert.Equal(new[] { 12, 4, 2, 70 }, new[] { score.cells, score.food, score.kids, On<Health>("Hornet").curHealth });
		// The carried object arrives as a clone parented to the new hornet, and the hornet starts
		// within 0.5 of (0, 30, 5).
		Assert.Equal("Bee_larvae(Clone)", score.capturedGO.name);
		Assert.Equal(Hornet.transform, score.capturedGO.transform.parent);
		Assert.InRange((Hornet.transform.position - new Vector3(0, 30, 5)).magnitude, 0, 0.5f);
	}
}

public class HealthTests : Play {
	[Fact]
	public void DrainGroundNectarAndJuice() {
		Engine.Frame();
		Calm();
		Health health = On<Health>("Hornet");
		// The calm 10.1 s costs 5 health; the spot near the ground at (100, 0.2, 100) costs 2
		// more.
		Engine.Run(10.1f);
		Assert.Equal(95, health.curHealth);
		Put(Hornet, new Vector3(100, 0.2f, 100));
		Assert.Equal(93, health.curHealth);
		health.curHealth = 50;
		// From 50, the spot at (-40, 30, 0) adds 10, and juice moved onto the hornet adds 5.
		Put(Hornet, new Vector3(-40, 30, 0));
		Assert.Equal(60, health.curHealth);
		Put(GameObject.FindWithTag("juice"), Hornet.transform.position);
		Assert.Equal(65, health.curHealth);
	}

	[Fact]
	public void ZeroHealthEndsTheGameAndNewGameReloads() {
		Engine.Frame();
		GameObject old = Hornet;
		// One frame at zero health shows game over and turns off the hornet's control and attack
		// scripts and a GameManager component.
		On<Health>("Hornet").curHealth = 0;
		Engine.Frame();
		Assert.NotNull(Shown("Health", "textGUIStyleGameOver"));
		Assert.False(old.GetComponent<PlayerControlCS>().enabled || old.GetComponent<KickCS>().enabled || old.GetComponent<StingCS>().enabled);
		Assert.False(On<AdBuddizExample>("GameManager").enabled);
		// New game must destroy the old hornet within 0.2 s, start a new one at 100 and hide the
		// game-over text.
		Press("Health", "textGUIStyleNewGame");
		Engine.Run(0.2f);
		Assert.True(old == null);
		Assert.Equal(100, On<Health>("Hornet").curHealth);
		Assert.Null(Shown("Health", "textGUIStyleGameOver"));
	}
}

public class PauseTests : Play {
	[Fact]
	public void MenuPausesResumesAndSavesForTheNextStart() {
		Engine.Frame();
		// The menu button pauses with a time scale of 0 and resume restores 1 with audio on; P
		// toggles the same way, one press per frame.
		Press("Pause", "textGUIStylePause");
		Assert.Equal(0, Time.timeScale);
		Press("Pause", "textGUIStyleResume");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Hornet.audio.enabled);
		Engine.Key(KeyCode.P);
		Engine.Frame();
		Assert.Equal(0, Time.timeScale);
		Engine.Key(KeyCode.P);
		Engine.Frame();
		Assert.Equal(1, Time.timeScale);

		Press("Pause", "textGUIStylePause");
		// In the menus, the quality button logs Fast and the link button logs the page address.
		Press("Pause", "textGUIStyleStatitistics");
		Assert.NotNull(Shown("Pause", "textGUIAchievmentNone"));
		Press("Pause", "textGUIStyleSettings");
		Press("Pause", "textGUIStyleQuality");
		Assert.True(Logged("Fast"));
		Press("Pause", "textGUIStyleBack");
		Press("Pause", "textGUIStyleFacebook");
		Assert.True(Logged("https://studio.example/page"));

		Hornet.transform.position = new Vector3(5, 31, 7);
		Score score = On<Score>("Hornet");
		score.cells = 12;
		score.food = 4;
		score.kids = 2;
		On<Health>("Hornet").curHealth = 70;
		// Save stores position, counts and health, and quits within 1 s.
		Press("Pause", "textGUIStyleSave");
		Engine.Run(1);
		Assert.True(Engine.hasQuit);

		// Engine.Start runs without the constructor's PlayerPrefs clear, so the saved state is
		// loaded back.
		Engine.Start(1);
		Engine.Frame();
		score = On<Score>("Hornet");
		Assert.InRange((Hornet.transform.position - new Vector3(5, 31, 7)).magnitude, 0, 0.01f);
		Assert.Equal(new[] { 12, 4, 2, 70 }, new[] { score.cells, score.food, score.kids, On<Health>("Hornet").curHealth });
	}

	[Fact]
	public void InLevel2PPausesOnceAndASaveComesBackWhereItWasMade() {
		Engine.Frame();
		// Entering the gate loads Level2, where a single P press pauses.
		Put(Hornet, new Vector3(0, 30, -30));
		Engine.Key(KeyCode.P);
		Engine.Frame();
		Assert.Equal(0, Time.timeScale);
		Hornet.transform.position = new Vector3(5, 31, 40);
		On<Score>("Hornet").food = 4;
		Press("Pause", "textGUIStyleSave");
		Engine.Run(1);
		// The restart goes through level 1, but after two frames the saved level 2 is loaded with
		// its position and food.
		Engine.Start(1);
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(2, Application.loadedLevel);
		Assert.InRange((Hornet.transform.position - new Vector3(5, 31, 40)).magnitude, 0, 0.01f);
		Assert.Equal(4, On<Score>("Hornet").food);
	}
}

public class InsectTests : Play {
	static int Count(NpcManager npcs, NpcType type) {
		// Destroyed entries compare equal to null under Unity, so they are skipped.
		return npcs.victims.Count(v => v != null && v.GetComponent<ObjectProperties>().Type == type);
	}

	[Fact]
	public void EveryTypeIsFilledToItsCapAndRefilledByItsGroup() {
		Engine.Frame();
		NpcManager npcs = On<NpcManager>("GameManager");
		// Indexed by the NpcType value, so the order must follow the enum.
		int[] caps = { 20, 5, 5, 10, 10, 10, 10, 15, 10, 10, 10, 10, 10, 10, 10 };
		foreach(NpcType type in Enum.GetValues(typeof(NpcType))) {
			Assert.Equal(caps[(int)type], Count(npcs, type));
		}
		// One Apterus is removed and destroyed and a robberfly is eaten; 0.2 s after the 69.8 s
		// mark the Apterus count must be higher again.
		GameObject apterus = npcs.victims.First(v => v.GetComponent<ObjectProperties>().Type == NpcType.Apterus);
		npcs.RemoveNpc(apterus);
		UnityEngine.Object.Destroy(apterus);
		WaspCatchesAManagedRobberfly();
		Engine.Run(69.8f);
		int before = Count(npcs, NpcType.Apterus);
		Engine.Run(0.2f);
		Assert.True(Count(npcs, NpcType.Apterus) > before);
		Assert.InRange(Count(npcs, NpcType.Robberfly), 0, 15);
	}

	[Fact]
	public void FourPredatorsAtStartAndAnEatenOneComesBackAtTheTopUp() {
		Engine.Frame();
		// Counts robberfly clones in the scene, apart from PreditorManager's list.
		Func<int> alive = () => Engine.objects.Count(go => go.name == "Robberfly(Clone)");
		Assert.Equal(4, On<PreditorManager>("GameManager").preditors.Count);
		Assert.Equal(4, alive());
		WaspCatchesAManagedRobberfly();
		// Eaten within 5.2 s, so 3 are left, and 55 s later the top-up brings back 4.
		Engine.Run(5.2f);
		Assert.Equal(3, alive());
		Engine.Run(55);
		Assert.Equal(4, alive());
	}

	// A black wasp of NpcManager's catches one of PreditorManager's robberflies, to eat it in 5 s.
	static void WaspCatchesAManagedRobberfly() {
		GameObject wasp = Engine.objects.First(go => go.name.StartsWith("Blackwasp(Clone) (") && go.transform.parent == null);
		GameObject robberfly = On<PreditorManager>("GameManager").preditors[0];
		// Facing the robberfly the same way as the wasp, 1.5 ahead of it, lets the wasp catch it;
		// the assert checks that it was parented.
		robberfly.transform.rotation = wasp.transform.rotation;
		Put(robberfly, wasp.transform.position + wasp.transform.forward * 1.5f);
		Assert.Equal(wasp.transform, robberfly.transform.parent);
	}

	[Fact]
	public void JuiceStandsAtEverySpotAndEatenJuiceIsReplaced() {
		Engine.Frame();
		var spots = new HashSet<float>();
		// For 20 rounds, there are exactly 3 juices at x 0 and y 30, and the first one is eaten
		// each time.
		for(int i = 0; i < 20; i++) {
			GameObject[] juices = Engine.objects.Where(go => go.tag == "juice").ToArray();
			Assert.Equal(3, juices.Length);
			foreach(GameObject juice in juices) {
				Assert.Equal(0, (juice.transform.position - new Vector3(0, 30, juice.transform.position.z)).magnitude);
				spots.Add(juice.transform.position.z);
			}
			Put(juices[0], Hornet.transform.position);
			Assert.True(juices[0] == null);
		}
		// Across all rounds the juices stood only at z 20, 24 and 28, and at each of them.
		Assert.Equal(new HashSet<float> { 20, 24, 28 }, spots);
	}

	[Fact]
	public void FliesStayInTheirHeightBand() {
		Engine.Frame();
		// Only flies that nothing carries must keep y between 19 and 61, at start and after 5 s.
		Func<bool> inBand = () => All<Fly>().Where(f => f.transform.parent == null).All(f => f.transform.position.y >= 19 && f.transform.position.y <= 61);
		Assert.True(inBand());
		Engine.Run(5);
		Assert.True(inBand());
	}
}
