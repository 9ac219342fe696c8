/*
 * Tests how hunters choose, catch, carry and eat their prey by running the game's scene through
 * Engine.Run and Engine.Frame and reading the shared log. Each test picks insects still free by
 * that log, moves them onto the far meadow or in front of a hunter, runs the scene, and then
 * checks the result. A capture shows up as the prey's transform becoming a child of the hunter's
 * transform, and eating it shows up as the prey comparing equal to null. Target choice is read
 * from the "found target" lines the hunter writes to the log after a saved offset.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HunterTests : Play {
	NpcManager Npcs {
		get { return On<NpcManager>("GameManager"); }
	}

	// An insect of the type, but the one given, that is not carried and, by the log, has neither a
	// target nor prey.
	GameObject Free(string type, GameObject except = null) {
		string text = log.ToString();
		// The "(Clone) (" suffix ties the prefix to one insect type, and the comparison with null
		// drops victims already destroyed. An insect whose name appears before " found target" or
		// " Attack" anywhere in the log is passed over.
		return Npcs.victims.First(v => v != null && v != except && v.name.StartsWith(type + "(Clone) (") && v.transform.parent == null
			&& !text.Contains(v.name + " found target") && !text.Contains(v.name + " Attack"));
	}

	// Places a walker, and victims beside it, on the meadow past the level's edge, where nothing
	// else comes within a test's time; a flyer above the height of the walkers' attack triggers.
	static void Arrange(GameObject hunter, params (GameObject victim, float distance)[] victims) {
		hunter.transform.position = new Vector3(1500, 0.5f, 1500);
		foreach(var v in victims) {
			float height = v.victim.GetComponent<Fly>() != null ? 4 : 0.5f;
			v.victim.transform.position = new Vector3(1500 + v.distance, height, 1500);
		}
	}

	[Fact]
	public void WalkersSettleAndAnAttackingWalkerHuntsAndCaptures() {
		Engine.Run(0.5f);
		// After half a second, every walker not carried by a hunter must rest between 0.35 and
		// 0.65 above the ground, around the 0.5 that Arrange uses.
		Assert.All(All<Walk>().Where(w => w.transform.parent == null), w => Assert.InRange(w.transform.position.y, 0.35f, 0.65f));
		Calm();
		Engine.Run(9.3f);
		GameObject mantis = Free("Mantis"), victim = Free("Apterus");
		Arrange(mantis, (victim, 5));
		Engine.Run(2.5f);
		// A capture parents the victim to the hunter, so an Apterus 5 units away must be held
		// within 2.5 seconds.
		Assert.Equal(mantis.transform, victim.transform.parent);
	}

	[Theory]
	[InlineData("Spider", "Butterfly", 3, "Apterus", 10, "Apterus")]
	[InlineData("Mantis", "Mantis", 3, "Apterus", 10, "Apterus")]
	[InlineData("Mantis", "Apterus", 25, "Catterpillar", 30, null)]
	public void WalkerChoosesItsTarget(string hunterType, string nearType, float near, string farType, float far, string expected) {
		Engine.Frame();
		Calm();
		Engine.Run(9.8f);
		GameObject hunter = Free(hunterType);
		Arrange(hunter, (Free(nearType, hunter), near), (Free(farType), far));
		// Only log text written after this offset counts, so earlier finds by this hunter are
		// ignored.
		int start = log.ToString().Length;
		Engine.Run(0.5f);
		string found = log.ToString().Substring(start).Split('\n').LastOrDefault(l => l.StartsWith(hunter.name + " found target "));
		// For a line "X found target Apterus(Clone) (n)", the text after the prefix is
		// "Apterus(Clone) (n)", and cutting it at the first '(' leaves "Apterus".
		Assert.Equal(expected, found == null ? null : found.Substring((hunter.name + " found target ").Length).Split('(')[0]);
	}

	[Fact]
	public void RobberflyEatsItsPreyAndIdlesAndCatchingTheHornetEndsTheGame() {
		Engine.Frame();
		GameObject robberfly = Free("Robberfly"), wasp = Free("Blackwasp");
		wasp.transform.rotation = robberfly.transform.rotation;
		// With the wasp facing the same way and placed 1.5 ahead of the robberfly, it must already
		// be held once Put returns.
		Put(wasp, robberfly.transform.position + robberfly.transform.forward * 1.5f);
		Assert.Equal(robberfly.transform, wasp.transform.parent);
		Engine.Run(5.1f);
		// Once the robberfly has eaten it, the destroyed wasp compares equal to null and is gone
		// from the manager's victims.
		Assert.True(wasp == null);
		Assert.DoesNotContain(wasp, Npcs.victims);
		Assert.True(Logged("Preditor " + robberfly.name + " entered idle mode"));

		GameObject other = On<PreditorManager>("GameManager").preditors[0];
		Put(Hornet, other.transform.position + other.transform.forward * 1.5f);
		Assert.Equal(other.transform, Hornet.transform.parent);
		// Catching the player's hornet must set its health to 0 and show the game-over style.
		Assert.Equal(0, On<Health>("Hornet").curHealth);
		Assert.NotNull(Shown("Health", "textGUIStyleGameOver"));
	}

	[Theory]
	[InlineData(NpcType.Mantis)]
	[InlineData(NpcType.Robberfly)]
	public void AHunterWithoutAnimationEatsItsPreyAndIdles(NpcType type) {
		var hunter = new GameObject(type + " without animation");
		hunter.tag = "enemy";
		hunter.transform.position = new Vector3(1500, 0.5f, 1500);
		hunter.AddComponent<ObjectProperties>().Type = type;
		hunter.AddComponent<CharacterController>();
		if(type == NpcType.Mantis) {
			hunter.AddComponent<Walk>().HasAttackingBehavior = true;
		} else {
			hunter.AddComponent<Preditor>();
		}
		var attack = new GameObject("Attack");
		attack.AddComponent<Collider>().isTrigger = true;
		// The parent is set before the position, so the world position given next is stored
		// relative to the hunter, 1.5 ahead of it on z.
		attack.transform.parent = hunter.transform;
		attack.transform.position = new Vector3(1500, 0.5f, 1501.5f);
		attack.AddComponent<AttackCS>();
		Engine.Frame();
		GameObject wasp = Free("Blackwasp");
		wasp.transform.rotation = Quaternion.identity;
		// The wasp is put exactly on the Attack trigger of a hunter that has no Animation
		// component, so the capture must not rely on one.
		Put(wasp, new Vector3(1500, 0.5f, 1501.5f));
		Assert.Equal(hunter.transform, wasp.transform.parent);
		Engine.Run(5.1f);
		Assert.True(wasp == null);
		Assert.True(Logged("Preditor " + hunter.name + " entered idle mode"));
	}

	[Fact]
	public void MantisCarriesPreyAboveAndAheadAndHangsLowerAsPrey() {
		Engine.Frame();
		GameObject mantis = Free("Mantis"), prey = Free("Apterus"), robberfly = Free("Robberfly");
		PreditorBehavior.Capture(mantis, prey);
		Vector3 ahead = mantis.transform.position + 3 * Vector3.up + 3 * mantis.transform.forward;
		// A mantis carries its prey 3 above it and 3 along its forward, within 0.01.
		Assert.InRange((prey.transform.position - ahead).magnitude, 0, 0.01f);
		PreditorBehavior.Capture(robberfly, mantis);
		// A mantis held as prey hangs 4 below the robberfly, again within 0.01.
		Assert.InRange((mantis.transform.position - (robberfly.transform.position - 4 * Vector3.up)).magnitude, 0, 0.01f);
	}
}
