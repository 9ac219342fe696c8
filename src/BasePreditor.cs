/*
 * Runs a predator's hunting cycle as a base class. OnStart caches the managers, the player and
 * this object's type, then starts a FindVictims coroutine that keeps picking the nearest allowed
 * victim. FollowTarget turns toward a near target and returns a speed scaled by state for callers
 * to move with. Attack captures a tagged collider; RestartAfterAttack later disposes of the
 * victim, clears the target and enters idle, and ResetIdleState leaves idle and restarts the
 * search chain. All these steps share captured, isIdle and target, and OnStart must run first
 * because it fills the manager and character references.
 */
using UnityEngine;
using System.Collections;

public class BasePreditor : MonoBehaviour {	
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
		attackSpeed = 5;
	/// <summary>
	/// Defaults to false; when set, FindTarget only accepts a candidate closer than AgroRadius.
	/// </summary>
	protected bool
		findTargetInAgroRadiusOnly;
	public bool 
		AttackPlayer = true;
	public bool 
		AttackNPC = true;
	/// <summary>
	/// OnStart clears this for spiders; FindTarget then rejects any victim carrying a Fly
	/// component, as it rejects Walk ones when attackWalkingVictim is false.
	/// </summary>
	protected bool 
		attackFlyingVictim = true;
	protected bool 
		attackWalkingVictim = true;
	protected bool 
		isIdle;
	protected GameObject 
		target;
	private readonly string 
		foodTag = "trofi";
	private readonly string 
		playerTag = "Player"; 
	private readonly string 
		enemyTag = "enemy";
	protected NpcManager
		npcManager;
	protected ResourceManager
		resourceManager;
	protected CharacterController 
		character;
	protected GameObject 
		player;
	protected bool 
		captured;
	protected GameObject 
		capturedGO;
	protected NpcType
		npcType;
	protected bool
		switchingDirection;
	/// <summary>
	/// Left empty, Attack plays no animation.
	/// </summary>
	public string
		attackAnimationName = string.Empty;
	
    virtual protected void OnStart()
    {
		if(GameManager==null) {
			GameManager = GameObject.Find("GameManager");
		}
		npcManager = GameManager.GetComponent<NpcManager>();
		resourceManager = GameManager.GetComponent<ResourceManager>();
		
		character = GetComponent<CharacterController>();
		player = GameObject.FindGameObjectWithTag(playerTag);
		
		// Requires an ObjectProperties component on this object.
		npcType = gameObject.GetComponent<ObjectProperties>().Type;
		if(npcType == NpcType.Spider) {
			attackFlyingVictim = false;
		} 
		StartCoroutine(FindVictims());
	}
	/// <summary>
	/// Starts from attackSpeed. It is quartered while idle or carrying a victim, and tripled with a
	/// turn toward the target when the target is within AgroRadius and switchingDirection is false.
	/// Otherwise it is unchanged. With attackSpeed 5: idle or carrying gives 1.25, a close target
	/// 15, a far target 5.
	/// </summary>
	virtual protected float FollowTarget() {
		float speed = attackSpeed;
		if(!captured) {
			if(isIdle) {
				speed /= 4;
			} else if(target!=null) {
				float distanceToTarget = (target.transform.position - transform.position).magnitude;
				if (distanceToTarget <= AgroRadius && !switchingDirection) {
					RotateToTarget();
					speed *= 3;
				}
			}
		} else {
			speed /= 4;
		}
        return speed;
	}
	/// <summary>
	/// Restarts itself until idle; ResetIdleState starts it again, so one chain runs at a time.
	/// </summary>
	private IEnumerator FindVictims() {
		yield return new WaitForSeconds(SecondsBetweenSearching);
		// A predator carrying prey skips the search but keeps the chain alive.
		if(!captured) {
			FindTarget();
		}
		if(!isIdle) {
			StartCoroutine(FindVictims());
		}
	}
	/// <summary>
	/// For Grosshoper, Spider and Leperina types, a ray is cast from the target along this object's
	/// down axis. The aim point becomes the first surface hit within 100 units, and stays the
	/// target's own position if nothing is hit.
	/// </summary>
	private void RotateToTarget() {
		if (target!=null) {	
			var targetPosition = target.transform.position;			
			if(npcType == NpcType.Grosshoper || npcType == NpcType.Spider || npcType == NpcType.Leperina) {
				var ray = new Ray(target.transform.position, transform.up * -1);
	        	RaycastHit hit;
				if(Physics.Raycast(ray,out hit,100)) {
					targetPosition = hit.point;
				}
			}	
            var relativePos = targetPosition - transform.position;
			// Skips LookRotation when the aim point equals this position.
			if(relativePos != Vector3.zero) {
				var rotation = Quaternion.LookRotation(relativePos);
				// The extra 180 degrees is applied around this object's own up axis, after the
				// look rotation.
				if(npcType == NpcType.Grosshoper) {
					rotation *= Quaternion.AngleAxis(180,Vector3.up);
				}
            	transform.rotation = rotation;
			}
		}
	}
	/// <summary>
	/// Does nothing while idle or while a target is already held. Candidates are the manager's
	/// victims when AttackNPC is set and the active player when AttackPlayer is set. Null entries,
	/// disallowed movement kinds and objects of this predator's own type are skipped, and the
	/// nearest remaining one wins.
	/// </summary>
	protected void FindTarget() {
		if(!isIdle && target==null) {
			// Starting at int.MaxValue makes the first valid candidate always count as nearer.
			float minDistanceToPlayer = int.MaxValue;		
			var victims = new System.Collections.Generic.List<GameObject>();
			if(AttackNPC) {
				victims.AddRange(npcManager.victims);
			}
			if(AttackPlayer && player!=null && player.activeInHierarchy) {
				victims.Add(player);
			}
			for(int i=0; i < victims.Count; i++) {
				if(victims[i]!=null) {
					bool availibleTargetType = true;
					if(!attackWalkingVictim) {
						var walk = victims[i].GetComponent<Walk>();
						availibleTargetType = availibleTargetType && walk == null;
					}
					if(!attackFlyingVictim)
					{										
						var flying = victims[i].GetComponent<Fly>();
						availibleTargetType = availibleTargetType && flying == null;
					}
					if (availibleTargetType) { 
						var props = victims[i].GetComponent<ObjectProperties>();
						if(props == null || npcType != props.Type) {														
							Vector3 pos = victims[i].transform.position;
							float distance = (pos - transform.position).magnitude;
							if (distance < minDistanceToPlayer) {					
								minDistanceToPlayer = distance;
								// The minimum distance updates even when a candidate is rejected.
								// For example, with AgroRadius 20 and candidates at 35 and then
								// 12, 35 is rejected and 12 is taken.
								if(findTargetInAgroRadiusOnly) {
									if(distance < AgroRadius) {
										target = victims[i];
									} else if(!captured) {
										target = null;
									}
								} else {
									target = victims[i];
								}
								if(target!=null && Debug.isDebugBuild) {
									Debug.Log(gameObject.name + " found target " + target.name);
								}
							}							
						}
					}
				}
			}	
			// Faces the new target at once; with none found, nothing turns.
			RotateToTarget();
		}
	}
	/// <summary>
	/// Acts only on tags containing the food, player or enemy tag, and only when not already
	/// carrying. It plays attackAnimationName immediately if set, then captures and starts the
	/// eating timer.
	/// </summary>
	virtual protected void Attack(Collider collider) {
		if (collider.tag.Contains(foodTag) || collider.tag.Contains(playerTag) || collider.tag.Contains(enemyTag) ) {		
			if(!captured) {
				if(Debug.isDebugBuild) {
					Debug.Log(gameObject.name + " Attack with " + collider.gameObject.name);
				}
				if(animation!=null && !string.IsNullOrEmpty(attackAnimationName)) {
					animation.PlayQueued(attackAnimationName,QueueMode.PlayNow);
					if(Debug.isDebugBuild) {
						Debug.Log("Play attack animation for mantis");
					}
				}
				Capture(collider.gameObject);
				AfterAttack();
			}
		}
	}

	public void Capture(GameObject go) {
		captured = true;
		PreditorBehavior.Capture(gameObject,go);
		// Stored for RestartAfterAttack, which disposes of it after the eating delay.
		capturedGO = go;
    }	
	
	private void AfterAttack() {
		StartCoroutine(RestartAfterAttack());
	}
	/// <summary>
	/// Waits SecondsToEatVictim, crossfades back to a default clip and releases the victim. Food
	/// and enemy victims leave the NpcManager, and any victim not tagged exactly as the player is
	/// destroyed. The target is then cleared and idle begins.
	/// </summary>
	private IEnumerator RestartAfterAttack() {
		yield return new WaitForSeconds(SecondsToEatVictim);
		if(animation!=null) {
			string defaultAnimation = string.Empty;
			// Only the first enumerated state is used; with no clips the name stays empty.
			foreach(AnimationState clip in animation) {
				defaultAnimation = clip.name;
				break;			
			}
			if(Debug.isDebugBuild) {
				Debug.Log("Restore walk animation for mantis: " + defaultAnimation);
			}
			animation.CrossFade(defaultAnimation);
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
		target = null;
		StartCoroutine(ResetIdleState());
		// A FindVictims chain that wakes while this is true stops there. ResetIdleState starts the
		// next one.
		isIdle = true;
		if(Debug.isDebugBuild) {
			Debug.Log("Preditor " + gameObject.name + " entered idle mode");
		}
	}
	/// <summary>
	/// With defaults, idle ends after 30 seconds and the new chain's first search runs 10 seconds
	/// later, 40 seconds after idle began.
	/// </summary>
	private IEnumerator ResetIdleState() {
		yield return new WaitForSeconds(SecondsIdle);
		StartCoroutine(FindVictims());
		isIdle = false;
		if(Debug.isDebugBuild) {
			Debug.Log("Preditor " + gameObject.name + " quited idle mode");
		}
	}
}
