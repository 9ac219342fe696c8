/*
 * Drives a ground creature that wanders around its spawn point and, when HasAttackingBehavior is
 * set, chases a target through the BasePreditor members. Each FixedUpdate picks attacking,
 * walking, or nothing when the creature is dead or captured. Walking keeps the body on the surface
 * through GroundNpc, turns back at the edge of the walking area, and runs the first FindTarget
 * once grounded. Turns come from wall hits and the SwitchTimely timer, and Captured marks the
 * creature dead, ending both.
 */
using UnityEngine;
using System.Collections;

public class Walk : BasePreditor {
  public bool HasAttackingBehavior = false;

  public float normalizedSpeed = 2f;
  public float turnSpeed = 0.05f;
  public float grabDistance = 120f;
  public float LevelSize = 1000f;
  public float WalkingRadious = 40;
  public int SecondsChangeDirection = 10;
  
  private bool isGrounded;
  private Vector3 myForward;
  private Vector3 surfaceNormal;
  private bool dead = false;
  
  /// <summary>
  /// Walking-step counter cycling from 0 to 999; the periodic checks run only when it is 1, which
  /// is once per 1000 walking steps.
  /// </summary>
  private int counter = 0;
  
  /// <summary>
  /// Spawn pose: the position anchors the walking area, and the rotation is composed in front of
  /// every surface alignment.
  /// </summary>
  private Vector3 startPosition;
  private Quaternion startRotation;
  
  private bool shouldMove = false; 
  private bool tryFindFirstTarget = false;
  
  private bool isAttacking = false;
  private bool isWalking = false;
  
  /// <summary>
  /// Seconds since the last wall turn. It grows in FixedUpdate and is capped just past 6, so
  /// OnControllerColliderHit turns at most once per 5 seconds.
  /// </summary>
  private float collisionTimer = 0f;
  
  void Start() {
    this.findTargetInAgroRadiusOnly = true;
  
    if(npcType == NpcType.Grosshoper) {
      animation.wrapMode = WrapMode.Loop;
      
      // Loop is the component default, while the jump clip alone plays once on layer 1, over the
      // looping idle.
      animation["Grasshoper_jump"].wrapMode = WrapMode.Once;
      animation["Grasshoper_jump"].layer = 1;
    }

    if(npcType == NpcType.Leperina) {
      animation.wrapMode = WrapMode.Loop;
      
      animation["Leperina_attack"].wrapMode = WrapMode.Once;
      animation["Leperina_attack"].layer = 1;
    }
    
    this.startPosition = transform.position;
    this.startRotation = transform.rotation;
    
    character = GetComponent<CharacterController>();
    
    StartCoroutine(SwitchTimely());
    
    if (HasAttackingBehavior) {
      this.OnStart();
    }
    
    if(npcType == NpcType.Spider) {
      animation.Stop();
    }
  }

  void OnControllerColliderHit(ControllerColliderHit hit) {
    // A hit counts only if its normal is near horizontal (normal.y between -0.1 and 0.1) and the
    // object is neither tagged ground nor named Attack.
    if (collisionTimer > 5) {
      if ((Mathf.Abs(hit.normal.y) <= 0.1f) && (hit.gameObject.tag != "ground") && (hit.gameObject.name != "Attack")) {
        Debug.Log("Walking victim ( " + gameObject.name + "): OnControllerColliderHit " + hit.gameObject.name
          + " normal: " + hit.normal);
        Switch();
        collisionTimer = 0.0f;
      }
    }
  }

  void Switch() {
    if(!dead) {
      // Integer Random.Range excludes 180, so the turn is 0 to 179 degrees; switchingDirection
      // then stays true for one second.
      transform.Rotate(0f, Random.Range(0, 180), 0f);
      this.switchingDirection = true;
      StartCoroutine(ResetSwitchStatus());
    }
  }
  
  IEnumerator SwitchTimely() {
    yield return new WaitForSeconds(SecondsChangeDirection);
    // The chain of restarts ends once dead, so a captured creature stops turning.
    if(!dead) {
      if (this.shouldMove && !isAttacking) {
        Switch();
      }
      StartCoroutine(SwitchTimely());
    }
  }
  
  IEnumerator ResetSwitchStatus() {
    yield return new WaitForSeconds(1);
    this.switchingDirection = false;
  }


  private bool IsVictimInAgroRadius() {
    bool result = false;
    if (target != null) {
      float distance = (target.transform.position - transform.position).magnitude;
      if (distance <= AgroRadius) {
        result = true;
      }
    }
    
    return result;
  }

  private void GroundNpc() {
    // Shooting a ray towards the ground
    // along the up vector of the gameObject
    Ray ray = new Ray(transform.position, transform.up * -1);
    RaycastHit hit;

    if (Physics.Raycast(ray, out hit, grabDistance)) {
      isGrounded = true;
      surfaceNormal = hit.normal;
    } else {
      // Otherwise assume the gameObject is falling
      isGrounded = false;
    }
    
    if (isGrounded) {
      // myForward is the vector component of our forward facing
      // vector that's parallel with the surface
      myForward = Vector3.Cross(transform.right, surfaceNormal);

      // Using a quaternion to build a rotation 
      Quaternion rotation = startRotation * Quaternion.LookRotation(myForward, surfaceNormal);
      transform.rotation = Quaternion.Lerp(transform.rotation, rotation, turnSpeed);

      // Holding our position just above the surface
      Vector3 newPosition = transform.position - ((hit.distance - 0.5f) * transform.up);
      if(Mathf.Abs((newPosition.y - transform.position.y)) > 0.1f) {
        transform.position = newPosition;
      }
    } else if (counter == 1) {                           // repeated every N1 frames
      Vector3 newPosition = transform.position + (grabDistance / 2) * transform.up;
      transform.position = newPosition;
    }
  }
  
  void FixedUpdate() {
    float speed = this.normalizedSpeed;
    
    // Attacking needs the flag, a live, uncaptured, non-idle creature and a target; Spider and
    // Grosshoper also need the target inside AgroRadius.
    this.isAttacking = this.HasAttackingBehavior && !dead && !captured && !this.isIdle && (this.target != null);
    if (npcType == NpcType.Spider || npcType == NpcType.Grosshoper) {
      this.isAttacking = this.isAttacking && IsVictimInAgroRadius();
    }
    
    // Dead or captured leaves both states false, so nothing moves and no clip is crossfaded.
    this.isWalking = !this.isAttacking && !dead && !captured;

    if(this.isAttacking) {
      
      speed = FollowTarget();
      this.shouldMove = true;
      
      if (npcType == NpcType.Spider || npcType == NpcType.Grosshoper) {
        this.shouldMove = IsVictimInAgroRadius();
      }
      
      if(this.shouldMove) {
        // Only these three types are held to the surface while chasing; others move along their
        // current forward.
        if (npcType == NpcType.Spider || npcType == NpcType.Grosshoper || npcType == NpcType.Leperina) {
          GroundNpc();
        }
  
        character.Move(transform.forward * speed * Time.deltaTime);
      }
       
    } else if (this.isWalking) {  
      GroundNpc();
      
      float direction = 1;
      
      if (counter == 1) {                           // repeated every N1 frames
        Vector3 distanceToStart = this.transform.position - this.startPosition;
        bool outOfWalkingRaidos = false;
        // The walking area is a square of half-width WalkingRadious around the spawn point,
        // checked on x and z separately. With radius 40 and a start x of 0, x = 41 is outside.
        if ((Mathf.Abs(distanceToStart.x) >= WalkingRadious) || (Mathf.Abs(distanceToStart.z) >= WalkingRadious)) {
          outOfWalkingRaidos = true;
        } else if ((Mathf.Abs(transform.position.x) >= LevelSize) || (Mathf.Abs(transform.position.z) >= LevelSize)) {
          outOfWalkingRaidos = true;
        }
        
        if (outOfWalkingRaidos) {
          // direction is reset to 1 at the start of every step, so this backward move lasts only
          // this one step.
          direction = Random.Range(-1.1f, -0.9f);
        }
      }
      
      this.shouldMove = true;
      // Spider and Grosshoper stand still while walking unless a target is inside AgroRadius.
      if (npcType == NpcType.Spider || npcType == NpcType.Grosshoper) {
        this.shouldMove = IsVictimInAgroRadius();
      }
      
      if(this.shouldMove) {
        character.Move(direction * transform.forward * speed * Time.deltaTime);
      }
      
      counter = (counter + 1) % 1000;
      
      if(!tryFindFirstTarget && isGrounded && this.target == null) {
        this.FindTarget();
        tryFindFirstTarget = true;
      }
    }
    
    if(npcType == NpcType.Grosshoper) {
      if(this.isWalking) {
        animation.CrossFade("Grasshoper_idle");
      } else if(this.isAttacking) {
        animation.CrossFade("Grasshoper_jump");
      }
    } 
    
    if(npcType == NpcType.Leperina) {
      if(this.isWalking) {
        animation.CrossFade("Leperina_idle");
      } else if(this.isAttacking) {
        animation.CrossFade("Leperina_attack");
      }
    } 

    if(npcType == NpcType.Spider) {
      if(this.shouldMove) {
        animation.CrossFade("Spider_wolf_idle");
      } else {
        animation.Stop();
      }
    }

    if (collisionTimer <= 6.0f) {
      collisionTimer += Time.fixedDeltaTime;
    }
  }

  protected override void Attack(Collider other) {
    // Without HasAttackingBehavior, the base Attack never runs.
    if (this.HasAttackingBehavior) {
      base.Attack(other);
    }
  }
  
  /// <summary>
  /// Setting dead stops FixedUpdate movement, Switch and SwitchTimely; the colliders go off at once
  /// and the animation stops after 3 seconds.
  /// </summary>
  public void Captured() {
    this.dead = true;
    Collider[] colliders = this.GetComponentsInChildren<Collider>();
    foreach (Collider col in colliders) {
      col.enabled = false;
    }

    StartCoroutine(DelayedAnimationStop());
  }
  
  private IEnumerator DelayedAnimationStop() {
    yield return new WaitForSeconds(3);
    if (animation != null) {
      animation.Stop();
    }
  }
  
  
  /// <summary>
  /// Once started, this reapplies the Grosshoper clip every 2 seconds; for other types it ends
  /// after one wait.
  /// </summary>
  private IEnumerator AnimationControl() {
    yield return new WaitForSeconds(2);
    if (npcType == NpcType.Grosshoper) {
      if(isWalking) {
        animation.CrossFade("Grasshoper_idle");
      } else if (isAttacking) {
        animation.CrossFade("Grasshoper_jump");
      }
      StartCoroutine(AnimationControl());
    }
  }
    
  public void SetRandomPosition() {
    // Spawns at half of grabDistance above zero (60 by default), which leaves a ray's length below
    // to find ground.
    Vector3 newPosition = new Vector3(Random.Range(-LevelSize, LevelSize), grabDistance / 2.0f, Random.Range(-LevelSize, LevelSize));
    transform.position = newPosition;
  }
}
