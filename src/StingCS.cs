/*
 * Draws the sting button at the right of the screen. A press enables the attack trigger through
 * Score and plays attack_02 at once; otherwise fly is crossfaded whenever no attack clip plays.
 */
using UnityEngine;

public class StingCS : MonoBehaviour {
	public GUIStyle
		textGUIStyle;
	private Score
		scorePlayer;
	
	void Start() {
		scorePlayer = gameObject.GetComponent<Score>();
	}
	void OnGUI() {
		bool button = GUI.Button(new Rect(Screen.width*0.8778626f,Screen.height*0.5396825f,Screen.width*0.10687023f,Screen.height*0.1746032f),string.Empty,textGUIStyle);		
		if(button) {
			scorePlayer.EnableTrigger(true);
			if(Debug.isDebugBuild) {
				Debug.Log("Start attack_02");
			}
			animation.PlayQueued("attack_02",QueueMode.PlayNow);			
		} else if(!animation.IsPlaying("attack_01") && !animation.IsPlaying("attack_02")) {
			animation.CrossFade("fly");
		}
	}
}
