using UnityEngine;

/// <summary>
/// What the Unity scene files of Level1 and Level2 would hold (y is up; the hornet faces +z). The
/// prefabs are blank placeholders for the missing art.
/// </summary>
public static class Scene {
	public static void Setup(bool mouse) {
		Screen.width = 1310;
		Screen.height = 630;
		Engine.AddLevel(1, "Level1", () => Build(1, mouse));
		Engine.AddLevel(2, "Level2", () => Build(2, mouse));
	}

	static GameObject Thing(string name, string tag, float x, float y, float z) {
		var go = new GameObject(name);
		go.tag = tag;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static GameObject Solid(string name, string tag, float x, float y, float z, bool trigger) {
		GameObject go = Thing(name, tag, x, y, z);
		go.AddComponent<Collider>().isTrigger = trigger;
		return go;
	}

	static void AddAttack(GameObject owner) {
		GameObject attack = Solid("Attack", "Untagged", 0, 0, 0, true);
		attack.transform.parent = owner.transform;
		attack.transform.position = owner.transform.position + owner.transform.forward * 1.5f;
		attack.AddComponent<AttackCS>();
	}

	static GameObject Insect(NpcType type, string tag, params string[] clips) {
		GameObject go = Thing(type.ToString(), tag, 0, 0, 0);
		go.AddComponent<ObjectProperties>().Type = type;
		go.AddComponent<CharacterController>();
		Animation animation = go.AddComponent<Animation>();
		foreach(string clip in clips) {
			animation.AddClip(clip);
		}
		return go;
	}

	static GameObject Flyer(NpcType type) {
		GameObject go = Insect(type, "trofi2", type + "_idle");
		go.AddComponent<Fly>();
		return Engine.Prefab(go);
	}

	static GameObject Walker(NpcType type, bool attacking, params string[] clips) {
		GameObject go = Insect(type, attacking ? "enemy" : "trofi1", clips);
		Walk walk = go.AddComponent<Walk>();
		walk.HasAttackingBehavior = attacking;
		// A walker that never attacks looks for no victims.
		walk.AttackNPC = attacking;
		walk.AttackPlayer = attacking;
		if(type == NpcType.Mantis) {
			walk.attackAnimationName = "Mantis_attack";
		}
		if(attacking) {
			AddAttack(go);
		}
		return Engine.Prefab(go);
	}

	static GameObject Hunter(NpcType type) {
		GameObject go = Insect(type, "enemy", "Robberfly_01_fly");
		go.AddComponent<Preditor>();
		AddAttack(go);
		return Engine.Prefab(go);
	}

	static void Build(int level, bool mouse) {
		GameObject juice = Engine.Prefab(Solid("Juice", "juice", 0, 0, 0, false));
		GameObject sliver = Engine.Prefab(Solid("Sliver", "cell3", 0, 0, 0, false));
		GameObject sliver2 = Engine.Prefab(Solid("Sliver_02", "cell3", 0, 0, 0, false));
		GameObject larvae = Engine.Prefab(Solid("Bee_larvae", "trofi3", 0, 0, 0, false));
		GameObject robberfly = Hunter(NpcType.Robberfly);

		GameObject manager = Thing("GameManager", "Untagged", 0, 0, 0);
		NpcManager npcs = manager.AddComponent<NpcManager>();
		npcs.ButterFlyPrefab = Flyer(NpcType.Butterfly);
		npcs.ButterFly2Prefab = Flyer(NpcType.Butterfly2);
		npcs.DragonFlyPrefab = Flyer(NpcType.Dragonfly);
		npcs.WildbeePrefab = Flyer(NpcType.WildBee);
		npcs.ApterusPrefab = Walker(NpcType.Apterus, false, "Apterus_idle");
		npcs.CaterpillarPrefab = Walker(NpcType.Catterpillar, false, "Catterpillar_idle");
		npcs.Caterpillar2Prefab = Walker(NpcType.Catterpillar2, false, "Catterpillar2_idle");
		npcs.WatercartPrefab = Walker(NpcType.Watercart, false, "Watercart_idle");
		npcs.MantisPrefab = Walker(NpcType.Mantis, true, "Mantis_idle", "Mantis_attack");
		npcs.SpiderPrefab = Walker(NpcType.Spider, true, "Spider_wolf_idle");
		npcs.GrosshoperPrefab = Walker(NpcType.Grosshoper, true, "Grasshoper_idle", "Grasshoper_jump");
		npcs.LeperinaPrefab = Walker(NpcType.Leperina, true, "Leperina_idle", "Leperina_attack");
		npcs.RobberFlyPrefab = robberfly;
		npcs.RobberFly2Prefab = Hunter(NpcType.Robberfly2);
		npcs.BlackwaspPrefab = Hunter(NpcType.Blackwasp);
		ResourceManager resources = manager.AddComponent<ResourceManager>();
		resources.JuicePrefab = juice;
		manager.AddComponent<PreditorManager>().PreditorPrefab = robberfly;
		manager.AddComponent<AdBuddizExample>();

		GameObject marker = Thing("SpeedMarker", "Untagged", 0, 0, 0);
		GameObject spawn = Thing("SpawnLocation", "Untagged", 0, 30, 5);

		GameObject hornet = Solid("Hornet", "Player", 0, 30, 0, false);
		Rigidbody body = hornet.AddComponent<Rigidbody>();
		body.useGravity = false;
		Animation animation = hornet.AddComponent<Animation>();
		animation.AddClip("fly");
		// The attacks and the rip play once, for a second.
		foreach(string clip in new string[] { "attack_01", "attack_02", "rip" }) {
			animation.AddClip(clip, 1);
		}
		hornet.AddComponent<AudioSource>();
		hornet.AddComponent<Score>().sliverPrefab = sliver;
		hornet.AddComponent<Health>();
		hornet.AddComponent<Pause>();
		SwitchScene gates = hornet.AddComponent<SwitchScene>();
		gates.SpawnLocation = spawn.transform;
		gates.SliverPrefab = sliver;
		gates.Sliver2Prefab = sliver2;
		gates.BeeLarvaePrefab = larvae;
		// Only the velocity along the nose is kept.
		ConstrainMotionCS constrain = hornet.AddComponent<ConstrainMotionCS>();
		constrain.xMotion = false;
		constrain.yMotion = false;
		// The drag settles the thrust into a speed: thrust 2..100 gives 0.1..4.7 units a second with
		// the mouse, 0..1 gives 0..2.5 by touch.
		if(mouse) {
			body.drag = 15;
			hornet.AddComponent<PlayerSpeedControl>().guiSpeedElement = marker.transform;
			hornet.AddComponent<MouseLook>();
		} else {
			body.drag = 0.4f;
			hornet.AddComponent<PlayerControlCS>().guiSpeedElement = marker.transform;
			hornet.AddComponent<KickCS>();
			hornet.AddComponent<StingCS>();
		}
		AddAttack(hornet);

		GameObject view = Thing("Main Camera", "MainCamera", 0, 35, -10);
		view.AddComponent<Camera>();
		view.AddComponent<AudioSource>();
		view.AddComponent<SmoothFollowCS>().target = hornet.transform;

		// The meadow reaches well past the level's edge at 1000.
		Solid("Ground", "ground", 0, -0.5f, 0, false).transform.localScale = new Vector3(4000, 1, 4000);
		var bee = (GameObject)Object.Instantiate(larvae, new Vector3(0, 30, 12), Quaternion.identity);
		bee.name = "Bee_larvae";
		GameObject spots = Thing("JuiceLocations", "Untagged", 0, 30, 20);
		Thing("Spot1", "Untagged", 0, 30, 24).transform.parent = spots.transform;
		Thing("Spot2", "Untagged", 0, 30, 28).transform.parent = spots.transform;
		resources.JuiceLocations = spots;
		Solid("Nest", "nest", 0, 30, 45, true).transform.localScale = new Vector3(4, 4, 4);
		Solid("Stump", "stump", 20, 30, 0, false);
		Solid("Cell", "cell5", -20, 30, 0, false);
		// A trigger, so the fuel heals through Health.OnTriggerEnter alone.
		Solid("Nectar", "fuel10", -40, 30, 0, true);
		Solid("Gate", level == 1 ? "gate2" : "gate1", 0, 30, -30, true).transform.localScale = new Vector3(10, 10, 1);
	}
}
