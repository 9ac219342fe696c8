using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps up to MaxCountOfPreditors predators alive, topping the population back up every
/// SecondsBetweenRespawn seconds.
/// </summary>
public class PreditorManager : MonoBehaviour {

  public GameObject PreditorPrefab;
  public int MaxCountOfPreditors = 4;
  public int SecondsBetweenRespawn = 60;

  private int count = 0;
	public List<GameObject> preditors = new List<GameObject>();
	
	// Use this for initialization
	void Start () {
	  this.CreatePreditor();
    StartCoroutine(RespawnNpc());
	}

  public void RemoveNpc(GameObject npc) {
    // Only a predator this manager made lowers its count.
    if (preditors.Remove(npc)) {
      count--;
    }
  }

  private void CreatePreditor() {
    // The gap is taken once, so a call fills all of it (4 missing gives 4).
    for (int i = 0, missing = MaxCountOfPreditors - count; i < missing; i++) {
      GameObject newNPC = CreateSinglePreditor(NpcType.Robberfly);
      count++;
      preditors.Add(newNPC);
    }
  }
  
  public GameObject CreateSinglePreditor(NpcType type) {
    GameObject newNPC = (GameObject)Instantiate(this.PreditorPrefab);
    Preditor npcBehavior = newNPC.GetComponent<Preditor>();
    if(npcBehavior != null) {
      npcBehavior.SetRandomPosition();
    }
    return newNPC;
  }
  
  IEnumerator RespawnNpc() {
    // Each pass waits, refills, then starts a fresh coroutine, so the cycle repeats for the life
    // of this component.
    yield return new WaitForSeconds(SecondsBetweenRespawn);
	  this.CreatePreditor();
    StartCoroutine(RespawnNpc());
  }
}
