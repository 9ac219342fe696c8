/*
 * Flies an object in straight legs toward random points that alternate between the top and bottom
 * of a height band, and freezes it once captured. Start, Update and OnCollisionEnter call Switch,
 * which aims the object at a random point at the band edge farther from its current height.
 * FixedUpdate then pushes it forward through the CharacterController. Captured sets the flag that
 * ends both movement and retargeting.
 */
using UnityEngine;
using System.Collections;

public class Fly : MonoBehaviour {

  private CharacterController character;
  private Vector3 target = Vector3.zero;
  /// <summary>
  /// Once true, FixedUpdate stops moving and ShouldSwitch refuses new targets.
  /// </summary>
  private bool captured = false;

	public float normalizedSpeed = 10f;
	public float hightLevelMax = 60f;
	public float hightLevelMin = 20f;
  public float LevelSize = 1000f;
  
  public void Captured() {
    Debug.Log("[" + this.gameObject.name + "] Fly captured");
    this.captured = true;
    // Disabling every collider on the object and its children stops any further OnCollisionEnter
    // calls.
    Collider[] colliders = this.GetComponentsInChildren<Collider>();
    foreach (Collider col in colliders) {
      Debug.Log("Disabling collider for " + col.gameObject.name);
      col.enabled = false;
    }


    StartCoroutine(DelayedAnimationStop());
  }
  

	// Use this for initialization
	void Start () {
    character = GetComponent<CharacterController>();
    this.Switch(false);
	}
	
	// Update is called once per frame
	void Update () {
    // Reaching a limit only retargets when the farther limit differs from target.y. A fly at 60
    // heading for 60 turns toward 20, but one still heading for 20 keeps its course.
    if (transform.position.y >= hightLevelMax || transform.position.y <= hightLevelMin) {
      this.Switch(false);
    }
	}
	
	void OnCollisionEnter(Collision collision) {
	  if(captured) {
	    Debug.Log("NPC collision: captured");
	  } else {
	    Debug.Log("NPC collision: not captured");
	  }
	  if (!captured) {
	    this.Switch(true);
	  }
	}
	
	void FixedUpdate () {
    // target stays zero until the first Switch, so nothing moves before Start has run.
    if (target != Vector3.zero && !captured) {
      character.Move(transform.forward * normalizedSpeed * Time.deltaTime);
    } else if (captured) {
      Debug.Log("Not moving: captured!");
    }
	}
	
	private void Switch(bool force) {
    bool shouldSwitch = force || ShouldSwitch();
    if (shouldSwitch) {
      float newHight = GetTargetHight();
      target = new Vector3(Random.Range(-LevelSize, LevelSize), newHight, Random.Range(-LevelSize, LevelSize));
	    transform.LookAt(target);
    }
	}
	
  public void SetRandomPosition() {
    // Spawns inside the height band it flies in, from hightLevelMin to hightLevelMax.
    Vector3 newPosition = new Vector3(Random.Range(-LevelSize, LevelSize), Random.Range(hightLevelMin, hightLevelMax), Random.Range(-LevelSize, LevelSize));
    transform.position = newPosition;
  }

	
  private bool ShouldSwitch() {
    float newHight = GetTargetHight();
    return (newHight != target.y) && !captured;
  }


  private float GetTargetHight() {
    float hightFromLevelMin = Mathf.Abs(transform.position.y - this.hightLevelMin);
    float hightFromLevelMax = Mathf.Abs(transform.position.y - this.hightLevelMax);
    
    // Returns the bound farther from the current height. At y = 50 with limits 20 and 60, the
    // distances are 30 and 10, so 20 is returned.
    float targetHight = (hightFromLevelMin > hightFromLevelMax) ? this.hightLevelMin : this.hightLevelMax;
    return targetHight;
  }   
  
  private IEnumerator DelayedAnimationStop() {
    yield return new WaitForSeconds(3);
    if (animation != null) {
      animation.Stop();
    }
  }
}
