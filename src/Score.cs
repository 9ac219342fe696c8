/*
 * Runs the player's colony economy and HUD. The player carries one object at a time, such as a
 * cell, a splinter made at a stump, or prey taken with the attack trigger. Dropping it at the nest
 * adds the number in its tag to food or cells. Background keeps at most one growth and one
 * extinction coroutine running: growth turns one food into one larva while food is positive and
 * cells exceed larvae, and extinction removes a larva while food is zero. The attack trigger is
 * enabled from outside and switches itself off once no attack clip plays.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;

public class Score : MonoBehaviour {
	private const int
		CellsStart = 10;
	public int
		cells = CellsStart;
	public int
		secondsOneKidGrowth = 10;
	/// <summary>
	/// Delay before the next larva; KidsGrowing switches it between the full and third values.
	/// </summary>
	private int
		secondsOneKidGrowthCurrent = 10;
	public int
		DoubleFoodConsumptionAfter = 20;
	public int
		kids;
	public int
		food;
	public int
		secondsOneKidExtinction = 10;
	/// <summary>
	/// Starts true so that Start's EnableTrigger(false) really disables the trigger.
	/// </summary>
	private bool
		triggerEnabled = true;
	public GUIStyle
		textGUIStyleCells;
	public GUIStyle
		textGUIStyleKids;
	public GUIStyle
		textGUIStyleFood;
	public GUIStyle
		textGUIStyleDropVictim;
	public AudioClip
		ripAudioClip;
	public AudioClip
		splatAudioClip;
	public AudioClip
		rustleAudioClip;
	/// <summary>
	/// HUD area as fractions of the screen, computed once in Start.
	/// </summary>
	private float
		x,y,h,w;
	private bool
		kidsGrowthRunning;
	private bool
		kidsExtinctionRunning;
	public bool
		captured;
	public GameObject
		capturedGO;
	public GameObject
		sliverPrefab;
	NpcManager
		npcManager;
	private Collider
		attackTrigger;
	void OnGUI() {
		GUILayout.BeginArea(new Rect(x,y,w,h));
		GUILayout.BeginHorizontal(string.Empty);
		GUILayout.Label("Cells: " + cells,textGUIStyleCells);
		GUILayout.FlexibleSpace();
		GUILayout.Label("Larvae: " + kids,textGUIStyleKids);
		GUILayout.FlexibleSpace();
		GUILayout.Label("Food: " + food,textGUIStyleFood);
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		// The drop button shows only while carrying. Pressing it destroys the carried object and
		// removes it from NpcManager without scoring.
		if(captured) {
			var _x = Screen.width*0.8778626f;
			var _y = Screen.height*0.03174603f;
			var _w = Screen.width*0.10687023f;
			var _h = Screen.height*0.1746032f;
			bool button = GUI.Button(new Rect(_x,_y,_w,_h),string.Empty,textGUIStyleDropVictim);
			if(button && captured) {  
				audio.PlayOneShot(ripAudioClip);
				if(capturedGO!=null) {
					npcManager.RemoveNpc(capturedGO);
					Destroy(capturedGO.gameObject);
				}
				captured = false;
				capturedGO = null;
				animation.PlayQueued("rip",QueueMode.PlayNow);
			} else if(!animation.IsPlaying("attack_01") && !animation.IsPlaying("attack_02")) {
				animation.CrossFade("fly");
			}	
		}
	}
	void Start() {
		secondsOneKidGrowthCurrent = secondsOneKidGrowth;
		npcManager = GameObject.Find("GameManager").GetComponent<NpcManager>();
		x = Screen.width*0.259542f;
		y = Screen.height*0.05555555f;
		w = Screen.width*0.45801526f;
		h = Screen.height*0.11111111f;
		// Font size scales with width, 30 at 900 pixels; for example, 1800 wide gives 60.
		var textSize = System.Convert.ToInt32(((Screen.width/900f) * 30));
		textGUIStyleCells.fontSize = textSize;
		textGUIStyleKids.fontSize = textSize;
		textGUIStyleFood.fontSize = textSize;

        Background();
		attackTrigger = GetAttackCollider();
		EnableTrigger(false);
        // On first run, BestScore is seeded with the current larvae count.
        if (!PlayerPrefs.HasKey("BestScore"))
        {
            PlayerPrefs.SetInt("BestScore", kids);
        }
	}
	/// <summary>
	/// Takes the first run of digits in the tag; for example, "enemy12" gives 12. No digits, or a
	/// run too large for int, gives defaultValue.
	/// </summary>
	private int GetNumber(string tag, int defaultValue=1) {
		int rt = defaultValue;
		try{
			string number = Regex.Match(tag, @"\d+").Value;
			if(Debug.isDebugBuild) {
				Debug.Log("from tag " + tag + " parsed = " + number);
			}
			bool res = int.TryParse(number,out rt);
			if(!res) {
				rt = defaultValue;
			}
			
		} catch(System.Exception e) {
			Debug.LogError(e);
		}
		return rt;
	}
	public void CaptureOther(GameObject go) {
		if(Debug.isDebugBuild) {
			Debug.Log("Captured: " + go.gameObject.name);
		}
		captured = true;
		PreditorBehavior.Capture(gameObject,go);
		capturedGO = go;
    }
    public void OnNewGame()
    {
        cells = CellsStart;
        kids = 0;
        food = 0;
    }
	/// <summary>
	/// Unlike the predators, the player never captures a player-tagged collider.
	/// </summary>
	private void Attack(Collider other) {
		if(Debug.isDebugBuild) { 
			Debug.Log("Attack with: " + other.tag);
		}
		if(other.tag.Contains("trofi") || other.tag.Contains("enemy")) {
			if(!captured) {	
				if(Debug.isDebugBuild) {
					Debug.Log("Hornet Attack");
				}
				audio.PlayOneShot(ripAudioClip);		
				CaptureOther(other.gameObject);
			}
		}
	}
	/// <summary>
	/// With empty hands, picks up a touched cell, or a new sliverPrefab instance at a stump,
	/// leaving the stump itself. At the nest, food and enemy tags add their number (default 1) to
	/// food and leave NpcManager, while cell tags add theirs (default CellsStart, 10) to cells. The
	/// carried object is then destroyed, and Background reschedules growth.
	/// </summary>
	private void ProcessCollision(GameObject go) {
		if(go.tag.Contains("cell") && !captured) {
			CaptureOther(go);
		} else if(go.tag == "stump" && !captured) {
			var stump = Instantiate(sliverPrefab) as GameObject;
			if(Debug.isDebugBuild) { 
				Debug.Log("Capturing " + stump.name);
			}
			audio.PlayOneShot(splatAudioClip);
			CaptureOther(stump);
		} else if(go.tag == "nest" && captured) {
			if(capturedGO.tag.Contains("trofi")) {
				int number = GetNumber(capturedGO.tag,1);
				food += number;
				npcManager.RemoveNpc(capturedGO);
				if(Debug.isDebugBuild) { 
					Debug.Log("Food from NPC = " + food);
				}
			} else if(capturedGO.tag.Contains("enemy")) {
				int number = GetNumber(capturedGO.tag,1);
				food += number;
				npcManager.RemoveNpc(capturedGO);
				if(Debug.isDebugBuild) { 
					Debug.Log("Food from enemy = " + food);
				}
			} else if(capturedGO.tag.Contains("cell")) {
				int number = GetNumber(capturedGO.tag,CellsStart);
				cells += number;
				if(Debug.isDebugBuild) { 
					Debug.Log("Cells = " + cells);
				}
			}
			Destroy(capturedGO);
			capturedGO = null;
			captured = false;
			audio.PlayOneShot(rustleAudioClip);
			Background();
		}
	}
	void OnCollisionEnter(Collision collision) {
		if(Debug.isDebugBuild) { 
			Debug.Log("(Score) OnCollisionEnter: " + collision.gameObject.name);
		}		
		ProcessCollision(collision.gameObject);
	}
	void OnTriggerEnter(Collider other) {	
		if(Debug.isDebugBuild) { 
			Debug.Log(gameObject.name + ": Entered trigger with " + other.gameObject.name);
		}
		ProcessCollision(other.gameObject);
	}
	private bool CanKidsGrow() {
		// Needs food and a free cell; for example, cells 10 and kids 10 block growth.
		return food > 0 && cells > kids;
	}
	private bool CanKillKids() {
		return food == 0 && kids > 0;
	}
	/// <summary>
	/// The condition is checked again after the wait because food or cells may change meanwhile.
	/// Each success costs one food and may raise BestScore. Food above DoubleFoodConsumptionAfter
	/// before the decrement sets the next delay to secondsOneKidGrowth/3 by integer division, so 21
	/// food with the default 10 gives 3 seconds.
	/// </summary>
	private IEnumerator KidsGrowing() {
		kidsGrowthRunning = true;
		yield return new WaitForSeconds(secondsOneKidGrowthCurrent);
		if(CanKidsGrow()) {
			kids++;
            int bestScore = PlayerPrefs.GetInt("BestScore");
            if (kids > bestScore)
            {
                PlayerPrefs.SetInt("BestScore", kids);
            }
			if(food > DoubleFoodConsumptionAfter) {
				secondsOneKidGrowthCurrent = secondsOneKidGrowth/3;
			} else {
				secondsOneKidGrowthCurrent = secondsOneKidGrowth;
			}
			food--;
			if(Debug.isDebugBuild) { 
				Debug.Log("Food = " + food + ", Kids = " + kids);
			}
		} 
		// Clearing the flag before Background lets growth restart at once, so it loops while the
		// condition holds.
		kidsGrowthRunning = false;
		Background();
	}
	private IEnumerator KidsExtinction() {
		kidsExtinctionRunning = true;
		yield return new WaitForSeconds(secondsOneKidExtinction);
		if(CanKillKids()) {
			kids--;
			if(Debug.isDebugBuild) { 
				Debug.Log(" Kids = " + kids);
			}
		} 
		kidsExtinctionRunning = false;
		Background();
	}
	private void Background() {
		if(CanKidsGrow() && !kidsGrowthRunning) {
			StartCoroutine(KidsGrowing());
		}
		if(CanKillKids() && !kidsExtinctionRunning) {
			StartCoroutine(KidsExtinction());
		}
	}	
	/// <summary>
	/// Freezes the player: both control scripts are told, all child colliders are disabled, the
	/// body turns kinematic, and animation stops after 3 seconds.
	/// </summary>
	public void Captured() {
		if(Debug.isDebugBuild) { 
			Debug.Log("Player captured: " + gameObject.name);
		}
		PlayerSpeedControl psc = GetComponent<PlayerSpeedControl>();
		if(psc!=null) {
			psc.Captured();
		}
		PlayerControlCS pcs = GetComponent<PlayerControlCS>();
		if(pcs!=null) {
			pcs.Captured();
		}
		var colliders = GetComponentsInChildren<Collider>();
		foreach(var collider in colliders) {
			if(Debug.isDebugBuild) { 
				Debug.Log("Disabling collider for " + collider.gameObject.name);
			}
			collider.enabled = false;
		}	
		StartCoroutine(DelayedAnimationStop());
		rigidbody.isKinematic = true;		
	}
	private IEnumerator DelayedAnimationStop() {
		yield return new WaitForSeconds(3);
		if(animation!=null) {
			animation.Stop();
		}
	}
	#region attack
	private Collider GetAttackCollider() {
		// Uses the first child collider marked as a trigger; First throws if there is none.
		var atrigger = GetComponentsInChildren<Collider>().Where(t => t.isTrigger).First();
		return atrigger;
	}
	/// <summary>
	/// Calls that match the current state are ignored. Enabling schedules DelayedDisableTrigger.
	/// </summary>
	public void EnableTrigger(bool enable) {
		if(triggerEnabled != enable) {
			attackTrigger.enabled = enable;
			if(Debug.isDebugBuild) {
				Debug.Log(enable == true ? "Enabling" : "Disabling trigger " + attackTrigger.name + " for " + attackTrigger.gameObject.name);
			}
			if(enable) {
				StartCoroutine(DelayedDisableTrigger());
			}
			triggerEnabled = enable;
		}
	}
	/// <summary>
	/// Rechecks every 2 seconds and keeps the trigger on while attack_01 or attack_02 plays.
	/// </summary>
	private IEnumerator DelayedDisableTrigger() {
		yield return new WaitForSeconds(2);
		if(animation.IsPlaying("attack_01") || animation.IsPlaying("attack_02")) {
			StartCoroutine(DelayedDisableTrigger());
		} else {
			EnableTrigger(false);
		}
	}
	#endregion attack
}
