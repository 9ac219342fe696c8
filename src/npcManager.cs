/*
 * Keeps a population of NPCs of every NpcType up to configurable maximums. Initialize builds
 * per-type tables of prefab, maximum, live count and live objects from the inspector fields. Start
 * fills every type up to its maximum, then runs three self-restarting timers, each of which tops
 * up one group of types. RemoveNpc drops an object from the lists and lowers its type's count, so
 * the next top-up replaces it. CreateSingleNpc spawns one object and places it through whatever
 * movement component the prefab carries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public enum NpcType {
  Apterus,
  Butterfly,
  Butterfly2,
  Catterpillar,
  Catterpillar2,
  Dragonfly,
  Mantis,
  Robberfly,
  Robberfly2,
  Spider,
  Blackwasp,
  WildBee,
  Grosshoper,
  Leperina,
  Watercart
}

public class NpcManager : MonoBehaviour {

  public GameObject DragonFlyPrefab;
  public GameObject ButterFlyPrefab;
  public GameObject ButterFly2Prefab;
  public GameObject ApterusPrefab;
  public GameObject MantisPrefab;
  public GameObject CaterpillarPrefab;
  public GameObject Caterpillar2Prefab;
  public GameObject SpiderPrefab;
  public GameObject RobberFlyPrefab;
  public GameObject RobberFly2Prefab;
  public GameObject BlackwaspPrefab;
  public GameObject WildbeePrefab;
  public GameObject GrosshoperPrefab;
  public GameObject LeperinaPrefab;
  public GameObject WatercartPrefab;

  public int MaxCountDragonFly = 10;
  public int MaxCountButterFly = 5;
  public int MaxCountButterFly2 = 5;
  public int MaxCountApterus = 20;
  public int MaxCountMantis = 10;
  public int MaxCountCaterpillar = 10;
  public int MaxCountCaterpillar2 = 10;
  public int MaxCountSpider = 10;
  public int MaxCountRoberFly = 15;
  public int MaxCountRoberFly2 = 10;
  public int MaxCountBlackwasp = 10;
  public int MaxCountWildbee = 10;
  public int MaxCountGrosshoper = 10;
  public int MaxCountLeperina = 10;
  public int MaxCountWatercart = 10;
  public int SecondsBetweenRespawn1 = 70;
  public int SecondsBetweenRespawn2 = 180;
  public int SecondsBetweenRespawn3 = 300;

  /// <summary>
  /// Every NPC created here across all types, in creation order; it is pruned only for objects that
  /// have an ObjectProperties.
  /// </summary>
  public List<GameObject> victims = new List<GameObject>();
  private Dictionary<NpcType, List<GameObject>> mapVictims = new Dictionary<NpcType, List<GameObject>>();
  /// <summary>
  /// Live count per type. CreateNpc(type) spawns the difference up to mapMaxCounts, and RemoveNpc
  /// lowers it.
  /// </summary>
  private Dictionary<NpcType, int> mapCounts = new Dictionary<NpcType, int>();
  private Dictionary<NpcType, int> mapMaxCounts = new Dictionary<NpcType, int>();
  private Dictionary<NpcType, GameObject> mapPrefabs = new Dictionary<NpcType, GameObject>();
  
  private bool isInitialized = false;

  private void Initialize() {
    if(isInitialized) {
      return;
    }
    
    // Every enum value gets an empty list and a zero count, so lookups by any type work from here
    // on.
    foreach (NpcType type in System.Enum.GetValues(typeof(NpcType))) {
      this.mapVictims[type] = new List<GameObject>();
      this.mapCounts[type] = 0;
    }
    
    // All fifteen types get a maximum and a prefab entry, so the indexers in CreateNpc(type) and
    // CreateSingleNpc find a key for every enum value.
    mapMaxCounts[NpcType.Apterus] = this.MaxCountApterus;
    mapMaxCounts[NpcType.Butterfly] = this.MaxCountButterFly;
    mapMaxCounts[NpcType.Butterfly2] = this.MaxCountButterFly2;
    mapMaxCounts[NpcType.Catterpillar] = this.MaxCountCaterpillar;
    mapMaxCounts[NpcType.Catterpillar2] = this.MaxCountCaterpillar2;
    mapMaxCounts[NpcType.Dragonfly] = this.MaxCountDragonFly;
    mapMaxCounts[NpcType.Mantis] = this.MaxCountMantis;
    mapMaxCounts[NpcType.Spider] = this.MaxCountSpider;
    mapMaxCounts[NpcType.Robberfly] = this.MaxCountRoberFly;
    mapMaxCounts[NpcType.Robberfly2] = this.MaxCountRoberFly2;
    mapMaxCounts[NpcType.Blackwasp] = this.MaxCountBlackwasp;
    mapMaxCounts[NpcType.WildBee] = this.MaxCountWildbee;
    mapMaxCounts[NpcType.Grosshoper] = this.MaxCountGrosshoper;
    mapMaxCounts[NpcType.Leperina] = this.MaxCountLeperina;
    mapMaxCounts[NpcType.Watercart] = this.MaxCountWatercart;

    mapPrefabs[NpcType.Apterus] = this.ApterusPrefab;
    mapPrefabs[NpcType.Butterfly] = this.ButterFlyPrefab;
    mapPrefabs[NpcType.Butterfly2] = this.ButterFly2Prefab;
    mapPrefabs[NpcType.Catterpillar] = this.CaterpillarPrefab;
    mapPrefabs[NpcType.Catterpillar2] = this.Caterpillar2Prefab;
    mapPrefabs[NpcType.Dragonfly] = this.DragonFlyPrefab;
    mapPrefabs[NpcType.Mantis] = this.MantisPrefab;
    mapPrefabs[NpcType.Spider] = this.SpiderPrefab;
    mapPrefabs[NpcType.Robberfly] = this.RobberFlyPrefab;
    mapPrefabs[NpcType.Robberfly2] = this.RobberFly2Prefab;
    mapPrefabs[NpcType.Grosshoper] = this.GrosshoperPrefab;
    mapPrefabs[NpcType.Blackwasp] = this.BlackwaspPrefab;
    mapPrefabs[NpcType.WildBee] = this.WildbeePrefab;
    mapPrefabs[NpcType.Leperina] = this.LeperinaPrefab;
    mapPrefabs[NpcType.Watercart] = this.WatercartPrefab;
    
    isInitialized = true;
  }

	// Use this for initialization
	void Start () {
	  this.Initialize();
    Debug.Log("NpcManager started ");
    // This initial fill brings every type to its maximum; the coroutines below only refill.
    this.CreateNpc();
    StartCoroutine(RespawnNpc1());
    StartCoroutine(RespawnNpc2());
    StartCoroutine(RespawnNpc3());
	}

  public void RemoveNpc(GameObject npc) {
    // PreditorManager sits on this object too, and hears of its own predators' removal here.
    GetComponent<PreditorManager>().RemoveNpc(npc);
    ObjectProperties properties = npc.GetComponent<ObjectProperties>();
    if (properties != null) {
      NpcType type = properties.Type;
      this.victims.Remove(npc);
      this.RemoveNpc(npc, type);
    }
  }
    
  /// <summary>
  /// Type-specific half of the removal; it does nothing when the type has no list, as before
  /// Initialize has run.
  /// </summary>
  private void RemoveNpc(GameObject npc, NpcType type) {
    if (this.mapVictims.ContainsKey(type)) {
      // Count drops only when npc was in the list, so a predator of PreditorManager's or a second
      // removal of the same object leaves it.
      if (this.mapVictims[type].Remove(npc)) {
        this.mapCounts[type]--;
      }
    }
  }

  private void CreateNpc(NpcType type) {
    // Spawns only the gap. With a maximum of 10 and 7 alive, count is 3 and the loop runs i = 7, 8
    // and 9; a negative gap runs no iterations.
    int count = mapMaxCounts[type] - this.mapCounts[type];
    Debug.Log("Creating Npc of " + type + ", count = " + count);
    int min = this.mapCounts[type];
    int max = count + min;
    for (int i = min; i < max; i++) {
      GameObject newNPC = this.CreateSingleNpc(type);
      // A null result, from a type without a prefab, is neither counted nor listed, so that type
      // is tried again on every top-up.
      if (newNPC != null) {
        // The suffix is the slot index, not a unique id: after removing (3) from a full set of
        // ten, the refill is named (9) again.
        newNPC.name = newNPC.name + " (" + i + ")";
        this.mapCounts[type]++;
        this.mapVictims[type].Add(newNPC);
        this.victims.Add(newNPC);
      }
    }
  }
  
  public GameObject CreateSingleNpc(NpcType type) {
    // Called here too because this method is public and may run before Start.
    Initialize();
    if (this.mapPrefabs[type] != null) {
      GameObject newNPC = (GameObject)Instantiate(this.mapPrefabs[type]);
      
      // Every movement component present sets a position, so when several exist, the last call
      // (Preditor) decides where the object stands.
      Fly flyBehavior = newNPC.GetComponent<Fly>();
      if(flyBehavior != null) {
        flyBehavior.SetRandomPosition();
      }
      
      Walk walkBehavior = newNPC.GetComponent<Walk>();
      if(walkBehavior != null) {
        walkBehavior.SetRandomPosition();
      }  
      
      Preditor preditorBehavior = newNPC.GetComponent<Preditor>();
      if(preditorBehavior != null) {
        preditorBehavior.SetRandomPosition();
      }

      return newNPC;
    }
    return null;
  }
  
  /// <summary>
  /// Tops up all types in enum order; the loop only logs them.
  /// </summary>
  private void CreateNpc() {
    NpcType[] arr = System.Enum.GetValues(typeof(NpcType)).Cast<NpcType>().ToArray();
    Debug.Log("arr.Length = " + arr.Length);
    foreach (NpcType t in arr) {
      Debug.Log("Creating Npc of " + t);
    }
    this.CreateNpc(arr);
  }

  private void CreateNpc(NpcType[] npcTypes) {
    foreach (NpcType t in npcTypes) {
      this.CreateNpc(t);
    }    
  }
  
  /// <summary>
  /// Tops up every type not in npcTypes; an empty array means all types.
  /// </summary>
  private void CreateNpcExcept(NpcType[] npcTypes) {
    NpcType[] arr = System.Enum.GetValues(typeof(NpcType)).Cast<NpcType>().ToArray();
    foreach (NpcType t in arr) {
      if(!npcTypes.Contains(t)) {
        this.CreateNpc(t);
      }
    }
  }

  
  /// <summary>
  /// Each wave waits, tops up its group and then starts a fresh copy of itself, so it repeats every
  /// SecondsBetweenRespawn1 seconds (70 by default). Across the three waves, each NpcType belongs
  /// to exactly one group.
  /// </summary>
  IEnumerator RespawnNpc1() {
    yield return new WaitForSeconds(SecondsBetweenRespawn1);
    this.CreateNpc(new NpcType[]{NpcType.Robberfly, NpcType.Blackwasp, NpcType.Apterus, NpcType.Robberfly2});
    StartCoroutine(RespawnNpc1());
  }

  IEnumerator RespawnNpc2() {
    yield return new WaitForSeconds(SecondsBetweenRespawn2);
    this.CreateNpc(new NpcType[]{NpcType.Butterfly, NpcType.Butterfly2, NpcType.Spider, NpcType.WildBee, NpcType.Dragonfly});
    StartCoroutine(RespawnNpc2());
  }

  IEnumerator RespawnNpc3() {
    yield return new WaitForSeconds(SecondsBetweenRespawn3);
    this.CreateNpc(new NpcType[]{NpcType.Mantis, NpcType.Catterpillar, NpcType.Catterpillar2, NpcType.Grosshoper, NpcType.Leperina, NpcType.Watercart});
    StartCoroutine(RespawnNpc3());
  }
}
