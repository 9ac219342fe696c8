/*
 * Applies the capture of go by thisGo. Each capture-aware component on go (Score, Health, Fly,
 * Walk, Preditor) is notified, and the three movement components are also disabled. Then go is
 * placed against thisGo and parented to it, so it is carried along.
 */
using UnityEngine;

public static class PreditorBehavior {

  public static void Capture(GameObject thisGo, GameObject go) {
    
    Score score = go.GetComponent<Score>();
    if(score != null) {
      Debug.Log("Player captured!");
      score.Captured();
    }

    Health health = go.GetComponent<Health>();
    if(health != null) {
      Debug.Log("Player dead!");
      
      SmoothFollowCS cameraFollow = Camera.main.GetComponent<SmoothFollowCS>();
      if (cameraFollow != null) {
        cameraFollow.enabled = false;
      }
      
      health.GameOver(false);
    }

    Fly fly = go.GetComponent<Fly>();
    if (fly != null) {
      Debug.Log(go.name + " Fly captured by " + thisGo.name);
      fly.Captured();
      fly.enabled = false;
    }

    Walk walk = go.GetComponent<Walk>();
    if(walk != null) {
      Debug.Log(go.name + " Walk captured by " + thisGo.name);
      walk.Captured();
      walk.enabled = false;
    }

    Preditor preditor = go.GetComponent<Preditor>();
    if(preditor != null) {
      Debug.Log(go.name + " Preditor captured by " + thisGo.name);
      preditor.Captured();
      preditor.enabled = false;    
    }
    
    float npcVerticalOffset = 1f;
    float flyThisGoVerticalOffset = 0f;
    
    ObjectProperties npcProperties = go.GetComponent<ObjectProperties>();
    if (npcProperties != null && npcProperties.Type == NpcType.Mantis) {
      npcVerticalOffset = 4f;
    }
    
    // This check runs after the victim check, so a Mantis captor overrides the victim offset. The
    // victim is lifted above the captor instead of hung below, and pushed 3 units along the
    // captor's forward.
    ObjectProperties thisGoProperties = thisGo.GetComponent<ObjectProperties>();
    if (thisGoProperties != null && thisGoProperties.Type == NpcType.Mantis) {
      npcVerticalOffset = -3f;
      flyThisGoVerticalOffset = 3f;
    }

    // The vertical offset is scaled by go's own height scale. With the default offset of 1 and a
    // scale y of 2, a captor at y = 10 puts go at y = 8.
    go.transform.position = thisGo.transform.position - npcVerticalOffset * Vector3.up * go.transform.localScale.y + flyThisGoVerticalOffset * thisGo.transform.forward;
    go.transform.parent = thisGo.transform;
  }
}
