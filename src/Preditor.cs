/*
 * Moves a predator that roams a square level, forward every physics step through its
 * CharacterController. Speed depends on state, and it turns to face a target within AgroRadius. A
 * FindVictims coroutine chain periodically aims it at the nearest victim, and any collision turns
 * it around. Attack, Capture and RestartAfterAttack share captured, capturedGO, target and isIdle
 * in an eat-then-idle cycle. Captured marks it dead, which stops movement and turn-arounds.
 */
using UnityEngine;
using System.Collections;

public class Preditor : MonoBehaviour {	
	public GameObject 
		GameManager;
	public int 
		SecondsBetweenSearching = 10;
	public int 
		SecondsToEatVictim = 5;
	public int 
		SecondsIdle = 30;
	public int
		AgroRadius = 20;
	public float 
		normalizedSpeed = 10f;
	public bool 
		AttackPlayer = true;
	public bool 
		AttackNPC = true;
	/// <summary>
	/// Height band for SetRandomPosition and for Capture's random aim point. LevelSize is the
	/// half-width on x and z, so the default spans -1000 to 1000.
	/// </summary>
	public float 
		hightLevelMax = 60f;
	public float 
		hightLevelMin = 20f;
	public float 
		LevelSize = 1000f;
	private NpcManager
		npcManager;
	private CharacterController 
		character;
	private GameObject 
		player;
	private bool 
		isIdle;
	private GameObject 
		target;
	private bool 
		captured;
	private GameObject 
		capturedGO;
	/// <summary>
	/// Set only by Captured; it halts FixedUpdate movement and collision turn-arounds.
	/// </summary>
	private bool
		dead;
		
	private readonly string 
		foodTag = "trofi";
	private readonly string 
		playerTag = "Player"; 
	private readonly string 
		enemyTag = "enemy";
	/// <summary>
	/// Overwritten in Start from ObjectProperties.
	/// </summary>
	NpcType
		npcType = NpcType.Robberfly;
	/// <summary>
	/// Requires a GameManager object with an NpcManager and an ObjectProperties component here.
	/// npcType is read after the chain starts, but the chain's first search waits
	/// SecondsBetweenSearching, so that search already sees the real type.
	/// </summary>
	void Start() {
		if(GameManager==null) {
			GameManager = GameObject.Find("GameManager");
		}
		npcManager = GameManager.GetComponent<NpcManager>();
		character = GetComponent<CharacterController>();		
		player = GameObject.FindGameObjectWithTag(playerTag);
		StartCoroutine(FindVictims());
		npcType = GetComponent<ObjectProperties>().Type;
	}	
	/// <summary>
	/// Speed starts from normalizedSpeed. It is quartered when idle or carrying, and tripled with a
	/// LookAt when the target is within AgroRadius. The default 10 gives 2.5, 30 or 10 units per
	/// second. In FixedUpdate, Time.deltaTime equals the fixed step.
	/// </summary>
	void FixedUpdate() {
		float speed = normalizedSpeed;
		if(!captured) {
			if(isIdle) {
				speed /= 4;
			} else if(target!=null) {
				float distanceToTarget = (target.transform.position - transform.position).magnitude;
				if (distanceToTarget <= AgroRadius) {
					transform.LookAt(target.transform);
					speed *= 3;
				}
			}
		} else {
			speed /= 4;
		}
		if(!dead) {
			character.Move(transform.forward * speed * Time.deltaTime);
		}
	}
	private IEnumerator FindVictims() {
		yield return new WaitForSeconds(SecondsBetweenSearching);
		if(!captured) {
			FindTarget();
		}
		// Idle ends this chain; ResetIdleState starts the next.
		if(!isIdle) {
			StartCoroutine(FindVictims());
		}
	}
	/// <summary>
	/// Turns around on every collision unless carrying prey or dead.
	/// </summary>
	void OnCollisionEnter (Collision collision) {	
		if(Debug.isDebugBuild) { 
			Debug.Log("Preditor: OnCollisionEnter " + collision.gameObject.name);
		}
		if(!captured && !dead) {
			transform.Rotate(0f,180f,0f);
		}
	}
	/// <summary>
	/// While not idle, re-selects on every call, even when a target is held. The nearest non-null
	/// candidate that is not the carried object and not of this type replaces target. If none
	/// qualifies, the previous target is kept.
	/// </summary>
	private void FindTarget() {
		if(!isIdle) {
			float minDistanceToPlayer = int.MaxValue;		
			var victims = new System.Collections.Generic.List<GameObject>();
			if(AttackNPC) {
				victims.AddRange(npcManager.victims);
			}
			if(AttackPlayer && player!=null && player.activeInHierarchy) {
				victims.Add(player);
			}
			for(int i=0; i < victims.Count; i++) {
				if(capturedGO == null || victims[i] != capturedGO) {
					if(victims[i]!=null) {
						var props = victims[i].GetComponent<ObjectProperties>();
						if(props == null || npcType != props.Type) {														
							Vector3 pos = victims[i].transform.position;
							float distance = (pos - transform.position).magnitude;
							if (distance < minDistanceToPlayer) {					
								minDistanceToPlayer = distance;
								target = victims[i];						
							}
						}
					}
				}
			}
			if(target!=null) {
				transform.LookAt(target.transform);
				if(Debug.isDebugBuild) {
					Debug.Log(gameObject.name + " - Switching direction to victim = " + target.transform.position);
				}
			}
		}
	}
	/// <summary>
	/// Same tag filter as the capture rule: food, player or enemy, and only with empty claws.
	/// </summary>
	private void Attack(Collider other) {
		if (other.tag.Contains(foodTag) || other.tag.Contains(playerTag) || other.tag.Contains(enemyTag) ) {		
			if(!captured) {
				if(Debug.isDebugBuild) {
					Debug.Log(gameObject.name + " Attack with " + other.gameObject.name);
				}
				Capture(other.gameObject);
				AfterAttack();
			}
		}
	}
	private void AfterAttack() {
		StartCoroutine(RestartAfterAttack());
	}
	/// <summary>
	/// Waits SecondsToEatVictim, then releases the victim like the ground cycle does, but leaves
	/// target set.
	/// </summary>
	private IEnumerator RestartAfterAttack() {
		yield return new WaitForSeconds(SecondsToEatVictim);
		if(animation!=null) {
			string animationName = "Robberfly_01_fly";
			// The loop overwrites the default with each state's name, so the last clip is queued.
			// The fallback name applies only when the component has no clips.
			foreach(AnimationState anim in animation) {
				animationName = anim.name;
			}
			animation.CrossFadeQueued(animationName);
		}
		captured = false;
		if(capturedGO!=null)	{
			if(capturedGO.tag.Contains(foodTag)
				|| capturedGO.tag.Contains(enemyTag)) {
				npcManager.RemoveNpc(capturedGO);
			}
			if(capturedGO.tag != playerTag) {
				Destroy(capturedGO);
			}			
		}
		capturedGO = null;
		// Setting isIdle next ends the running FindVictims chain at its next wake-up.
		StartCoroutine(ResetIdleState());
		isIdle = true;
		if(Debug.isDebugBuild) {
			Debug.Log("Preditor " + gameObject.name + " entered idle mode");
		}
	}
	private IEnumerator ResetIdleState() {
		yield return new WaitForSeconds(SecondsIdle);
		StartCoroutine(FindVictims());
		isIdle = false;
		if(Debug.isDebugBuild) {
			Debug.Log("Preditor " + gameObject.name + " quited idle mode");
		}
	}

	/// <summary>
	/// For a Watercart victim, drops the target and searches at once, skipping the carried object.
	/// If nothing qualifies, it faces a random point in the level's height band.
	/// </summary>
	public void Capture(GameObject go) {
		captured = true;
		PreditorBehavior.Capture(gameObject,go);
		capturedGO = go;
		var props = go.GetComponent<ObjectProperties>();
		if(props!=null && props.Type == NpcType.Watercart) {
			target = null;
			FindTarget();
			if(target==null) {
				Vector3 position = new Vector3(Random.Range(-LevelSize, LevelSize), Random.Range(hightLevelMin, hightLevelMax), Random.Range(-LevelSize, LevelSize));
				transform.LookAt(position);
			}
		}
    }	
	/// <summary>
	/// A null or empty name matches every child collider; otherwise only exact object-name matches
	/// are changed.
	/// </summary>
	private void EnableColliders(bool enable,string name) {
		var colliders = GetComponentsInChildren<Collider>();
		foreach(var collider in colliders) {
			if(string.IsNullOrEmpty(name) || collider.gameObject.name == name) {
				string prefix= enable==true ? "Enabling" : "Disabling";
				if(Debug.isDebugBuild) { 
					Debug.Log(prefix + " collider for " + collider.gameObject.name);
				}
				collider.enabled = enable;
			}
		}	
	}
	public void SetRandomPosition() {
		Vector3 position = new Vector3(Random.Range(-LevelSize, LevelSize), Random.Range(hightLevelMin, hightLevelMax), Random.Range(-LevelSize, LevelSize));
		transform.position = position;
	}
	/// <summary>
	/// Marks this predator dead, disables every child collider so no more collisions or triggers
	/// arrive, and stops animation after 3 seconds.
	/// </summary>
	public void Captured() {
		if(Debug.isDebugBuild) { 
			Debug.Log("Preditor was captured by: " + gameObject.name);
		}
		dead = true;
		var colliders = GetComponentsInChildren<Collider>();
		foreach(var collider in colliders) {
			if(Debug.isDebugBuild) { 
				Debug.Log("Disabling collider for " + collider.gameObject.name);
			}
			collider.enabled = false;
		}	
		StartCoroutine(DelayedAnimationStop());	
	}
	private IEnumerator DelayedAnimationStop() {
		yield return new WaitForSeconds(3);
		if(animation!=null) {
			animation.Stop();
		}
	}
}
