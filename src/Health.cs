/*
 * Tracks the player's health, draws it as a bar, and ends the game when it reaches zero.
 * Collisions lower health, juice pickups raise it, and "fuel" tags change it by the number in the
 * tag. A coroutine that restarts itself drains health at a fixed interval. AdjustCurrentHealth is
 * where every change lands and is kept within range. Update watches for zero and calls GameOver,
 * which disables control, sound and physics components. OnGUI then offers a button that reloads
 * the scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

public class Health : MonoBehaviour
{
	public int	maxHealth	= 100;
	public int	curHealth	= 100;
	public Texture2D bgImage;
	public Texture2D fgImage;
	
	public GUIStyle		textGUIStyleGameOver;
	public GUIStyle		textGUIStyleNewGame;
	
	public int dropHealthWhenPassive = -5;
	public int healthDeltaWhenActive = 5;
	public int dropHealthWhenColliding = -2;
	public int dropHealthWhenHitEnemy = -2;
	
	public int secondsBeforeAutoDropHealth = 10;
	
	public AudioClip slimeAudioClip;
	public AudioClip buttonClip;
	
    // The shown size of the health pool, in pixels. Kind of arbitrary.
    private int 	healthBarLength;
    private float 	x, y;
    
    private bool gameOver = false;
    private ResourceManager resourceManager;
    private GameObject gameManager;
    
    void Start()
    {        
        gameManager = GameObject.Find("GameManager");
        resourceManager = gameManager.GetComponent<ResourceManager>();
        
        // Set the healthbar to be half the size of the screen.
        healthBarLength	= Screen.width / 2;
        
        // The bar's corner sits at fixed fractions of the screen size, so it moves with the
        // resolution.
        x = Screen.width * 0.24427481f;
        y = Screen.height* 0.8492063f;

        // If the obtained healthBarLength is not positive, set it to half screen size.
        if(healthBarLength <= 0)
			healthBarLength	= (int) (Screen.width / 2f);

		// The extra texture width scales 150 pixels by screen width over 903. For example, a width
		// of 903 gives offs 150, a bar length of 451 and textures 601 by 32.
		int offs = (int) ((Screen.width / 903f) * 150f);
		if(bgImage == null)
			bgImage = GetTexture(Color.clear, offs);
		if(fgImage == null)
			fgImage = GetTexture(Color.yellow, offs);
		
		StartCoroutine("HealthReduction");
    } // Start()
    
    float GetHealthCoef() {
    	// Float division, clamped to 0..1. For example, 50 of 100 gives 0.5 and 120 of 100 gives
    	// 1.
    	float result = ((float) curHealth) / ((float) maxHealth);
    	if(result < 0)
    		result = 0;
    	else if(result > 1)
    		result = 1; 
    	
    	return result;
    }
    
    void Update() {
    	// The gameOver flag makes this fire once; after that GameOver sets curHealth to 0 for
    	// good.
    	if(!gameOver && curHealth <= 0) {
    		if(Debug.isDebugBuild)
    			Debug.Log("GameOver()");
    		GameOver(true);
    	}
    } // Update()
    
    void OnTriggerEnter(Collider other) {
		if(Debug.isDebugBuild)
			Debug.Log("(Health) OnTriggerEnter: " + other.gameObject.name);
		
		ProcessCollision(other.gameObject);
	}
	
	void OnCollisionEnter(Collision collision) {
		if(Debug.isDebugBuild)
			Debug.Log("(Health) OnCollisionEnter: " + collision.gameObject.name);

		string[] sub = new string[] { "trofi", "cell", "juice", "stump", "noharm" };

		// True only when the tag contains none of the listed substrings, so those objects never
		// take a collision penalty here.
		bool contains = !sub.Any(t => collision.gameObject.tag.Contains(t));
		
		if(contains) {
			if(collision.gameObject.tag.Contains("enemy")) {
				if(Debug.isDebugBuild)
					Debug.Log("Drop health by collision with " + collision.gameObject.name);
				AdjustCurrentHealth(dropHealthWhenHitEnemy);
			}
			else
				AdjustCurrentHealth(dropHealthWhenColliding);
		}
		else if(collision.gameObject.tag == "juice") {
			audio.PlayOneShot(slimeAudioClip);
			
			AdjustCurrentHealth(healthDeltaWhenActive);
			Destroy(collision.gameObject);
			resourceManager.OnDeleteJuice();
			
			// Restarting the coroutine resets the passive drain timer, so a full interval passes
			// after each juice pickup.
			StopCoroutine("HealthReduction");
			StartCoroutine("HealthReduction");
		}
		
		// Runs for every collision, including juice ones, so fuel tags are handled the same way
		// for triggers and collisions.
		ProcessCollision(collision.gameObject);
	}
	
	void ProcessCollision(GameObject go) {
		if(go.tag.Contains("fuel")) {
			// Takes the first run of digits in the tag. "fuel25" gives 25, which is added to
			// health; a tag with no digits gives 1.
			int healthDrop = GetNumber(go.tag);
			
			audio.PlayOneShot(slimeAudioClip);
			AdjustCurrentHealth(healthDrop);
		}			
	}
	
	IEnumerator HealthReduction()	{
		// A Simple, self - repeating loop.
		yield return new WaitForSeconds(secondsBeforeAutoDropHealth);			// wait, X seconds
		
		AdjustCurrentHealth(this.dropHealthWhenPassive);
		// Each run waits, applies one drop and then starts a new instance, so the drain repeats
		// every secondsBeforeAutoDropHealth seconds until stopped.
		StartCoroutine("HealthReduction");
	}
	
	void OnGUI() {
		if(gameOver) {
			float posX = Screen.width * 0.3053435f;
			float posY = Screen.height * 0.23809522f;
			float dx = Screen.width * 0.3816794f;
			float dy = Screen.height * 0.3174603f;
			
	        GUI.Label(new Rect(posX, posY, dx, dy), string.Empty, this.textGUIStyleGameOver);
			
	        posX = Screen.width * 0.3816794f;
	        posY = Screen.height * 0.5555555f;
	        dx = Screen.width * 0.22900763f;
	        dy = Screen.height * 0.15873015f;
	        // The button is polled on each GUI event; a press plays the click sound and starts the
	        // delayed reload.
	        bool bPressed = GUI.Button(new Rect(posX, posY, dx, dy), string.Empty, this.textGUIStyleNewGame);
			if(bPressed) {
				audio.PlayOneShot(buttonClip);
				StartCoroutine(Restart());
			}
		}

		// The health bar is drawn after game over too, showing an empty fill.
		float coef = GetHealthCoef();
		
    	// Use a "group" - that allows easy in, easy out. Being enclosed in "Group - End group"
    	GUI.BeginGroup(new Rect(x, y, healthBarLength, 32));

		GUI.Box(new Rect(0, 0, healthBarLength, 16), bgImage);

    	// Obtain how long the healthbar should be in size.
    	// This is the number of pixels/health unit * max - health times. 
    	int offs = (int)(coef * healthBarLength);     
		// The inner group, offs pixels wide and 12 high, clips the larger foreground box. For
		// example, a coefficient of 0.5 with a length of 400 shows 200 pixels of fill.
		GUI.BeginGroup(new Rect(0, 0, offs, 12));
        GUI.Box(new Rect(0, 0, healthBarLength, 32), fgImage);
		GUI.EndGroup();
    	GUI.EndGroup();
    } // OnGUI()
    
    public void AdjustCurrentHealth(int adj) {
		// Clamps to 0..maxHealth. For example, 3 plus -5 gives 0, which Update then turns into
		// GameOver.
		curHealth += adj;
				
		if(curHealth < 0)
			curHealth = 0;
		
		if(curHealth > maxHealth)
			curHealth = maxHealth;
		
		// Keeps maxHealth at least 1, so the division in GetHealthCoef has a nonzero divisor after
		// any adjustment.
		if(maxHealth < 1)
			maxHealth = 1;
    } // AdjustCurrentHealth()
    
    Texture2D GetTexture(Color color, int offset) {
    	// A solid block of one colour, healthBarLength plus offset wide and 32 high.
    	Texture2D result = new Texture2D(healthBarLength + offset, 32);

    	Color[] pixels = new Color[(healthBarLength + offset) * 32]; 
		for( int i = 0; i < pixels.Length; ++i )
		    pixels[i] = color;
		
		result.SetPixels( pixels );
		result.Apply();
		
		return result;
    }
    
    /// <summary>
    /// gravity decides whether the body falls once control stops. The flag check makes repeated
    /// calls do nothing.
    /// </summary>
    public void GameOver(bool gravity) {
	    if(!gameOver) {
			if(GetComponent<PlayerControlCS>() != null)
		        GetComponent<PlayerControlCS>().enabled = false;
					
			if(GetComponent<KickCS>() != null)
		        GetComponent<KickCS>().enabled = false;
			
			if(GetComponent<StingCS>() != null)
		        GetComponent<StingCS>().enabled = false;

			if(GetComponent<MouseLook>() != null)
		        GetComponent<MouseLook>().enabled = false;

			if(GetComponent<PlayerSpeedControl>() != null)
		        GetComponent<PlayerSpeedControl>().enabled = false;
		    	
		    if(GetComponent<Pause>() != null)
		    	GetComponent<Pause>().enabled = false;

			Score score = GetComponent<Score>();
			if(score != null)
		    	score.enabled = false;

			AdBuddizExample adBuddiz = gameManager.GetComponent<AdBuddizExample>();
			if(adBuddiz != null)
		    	adBuddiz.enabled = false;

			animation.enabled = false;
			if(collider != null)
				collider.enabled = false;
		    	
			GameObject camera = GameObject.FindWithTag("MainCamera");

			audio.clip = null;
			camera.audio.enabled = false;
			AudioSource[] sounds = camera.GetComponentsInChildren<AudioSource>();
			foreach(AudioSource source in sounds) {
				source.enabled = false;
			}
			
			rigidbody.useGravity = gravity;
				
	    	gameOver = true;
	    	
	    	curHealth = 0;
		}
    } // GameOver()
    
    IEnumerator Restart() {
    	// Waits 0.1 seconds, reloads the current scene by name, then calls OnNewGame on this
    	// object's Score if present.
    	yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(Application.loadedLevelName);
		
		Score scoreScript = GetComponent<Score>();
    	if(scoreScript != null)
    		scoreScript.OnNewGame();
    }
    
    /// <returns>Result of the operation (+) or (-)</returns>
	/// <returns>Return defaultValue if no integers have been found in tag.</returns>
    int GetNumber(string tag, int defaultValue = 1) {    	
		int result = defaultValue;
    	
    	try
		{
    		// Value is empty when no digits appear, and TryParse then fails. A digit run too large
    		// for int fails as well, and both cases fall back to defaultValue.
    		string val = System.Text.RegularExpressions.Regex.Match(tag, @"\d+").Value;
			bool parseResult = Int32.TryParse(val, out result);
			if(!parseResult) {
				// set the default purely so the method will continue to work.
				result = defaultValue;
			}
		}
		catch(System.Exception exc)
		{
			Debug.LogError(exc);
		}
		
    	return result;
    }
} // Health
