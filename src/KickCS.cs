using UnityEngine;

public class KickCS : MonoBehaviour
{
	private Score scorePlayer;
	public GUIStyle	textGUIStyle;

	// Use this for initialization
	void Start () {
		scorePlayer = gameObject.GetComponent<Score>();
	}

	void OnGUI() {
		float x = Screen.width * 0.8778626f;
		float y = Screen.height * 0.79365075f;
		float dx = Screen.width *0.10687023f;
		float dy = Screen.height * 0.17460318f;
		// The button is tested each GUI event; without a press, fly comes back once no attack clip
		// plays.
		if(GUI.Button(new Rect(x, y, dx, dy), string.Empty, this.textGUIStyle)) {
			// Enables the attack trigger before the attack animation plays.
			scorePlayer.EnableTrigger(true);
			if(Debug.isDebugBuild)
				Debug.Log("Start attack_01");
			animation.PlayQueued("attack_01", QueueMode.PlayNow);
		} else if(!animation.IsPlaying("attack_01") && !animation.IsPlaying("attack_02")) {
			animation.CrossFade("fly");
		}
	}
}
