/*
 * Runs the in-game pause menu and a one-slot save of the player's state. Pressing P (polled by
 * PauseCoroutine) or the on-screen pause button calls PauseGame. PauseGame flips the paused flag,
 * zeroes or restores Time.timeScale, and switches the player scripts, camera follow and audio off
 * or on. While paused, OnGUI draws the main menu, or the quality page when the settings flag is
 * set; the save button resumes, writes the state with SavePrefs, then reloads or quits. On a later
 * Start, LoadPrefs applies that save, loading the saved level first if it differs, and deletes the
 * keys once applied.
 */
using UnityEngine;
using System.Collections;

public class Pause : MonoBehaviour
{
    /// <summary>
    /// Shown unchanged in the bottom-left label of the pause menu.
    /// </summary>
    private const string gameInfo = "Northwind Studio \"INSECTUM\" v1.2 Demo Build 40810";
    /// <summary>
    /// Every GUI.Button in this class passes an empty string, so what a button or panel looks like
    /// comes entirely from its style.
    /// </summary>
    public GUIStyle textGUIStylePause;
		public GUIStyle textGUIStyleResume;
    public GUIStyle textGUIStyleSave;
    public GUIStyle textGUIStyleStatitistics;
		public GUIStyle textGUIStyleSettings;
		public GUIStyle textGUIStyleFacebook;
    public GUIStyle textGUIStyleBestScore;
    public GUIStyle textGUIStyleGameInfo;
	public GUIStyle textGUIStyleQuality;
	public GUIStyle textGUIStyleBack;

    /// <summary>
    /// Statistics panel backgrounds, one per best-score band; the number in each name is the band's
    /// lower bound as tested in OnGUI, so a best score of 150 uses textGUIAchievment120.
    /// </summary>
    public GUIStyle textGUIAchievmentNone;
    public GUIStyle textGUIAchievment30;
    public GUIStyle textGUIAchievment70;
    public GUIStyle textGUIAchievment120;
    public GUIStyle textGUIAchievment170;
    public GUIStyle textGUIAchievment200;
    public GUIStyle textGUIAchievment230;
    public GUIStyle textGUIAchievment250;
   
    /// <summary>
    /// Optional; when it is unset, pausing disables this object's AudioSource instead of swapping
    /// its clip.
    /// </summary>
    public AudioClip pauseMusicClip;
    public AudioClip buttonClip;

    /// <summary>
    /// Flipped only inside PauseGame, or cleared by the resume and save buttons just before they
    /// call it.
    /// </summary>
    private bool paused;
    private Score scoreScript;
	private Health healthScript;
    private GameObject capturedGO;
    /// <summary>
    /// Records whether MouseLook was enabled at Start; PauseGame only touches MouseLook when this
    /// is true, so a look script that began disabled is never switched on.
    /// </summary>
    private bool mouseLookState;
	/// <summary>
	/// Chooses the settings page over the main menu while paused; only the back button clears it,
	/// so resuming with P from the settings page brings that page back on the next pause.
	/// </summary>
	private bool settings = false;
    /// <summary>
    /// Toggled by the statistics button and never reset elsewhere, so the panel stays open across
    /// pause and resume.
    /// </summary>
    private bool statistics = false;
    /// <summary>
    /// The AudioSource's starting clip, captured in Awake and put back on every resume.
    /// </summary>
    private AudioClip hornetClip;

    /// <summary>
    /// The value restored on resume; Awake overwrites this default of 1 with whatever
    /// Time.timeScale is when the object wakes.
    /// </summary>
    private float timeScale = 1;
		
    void Awake(){
        timeScale = Time.timeScale;
        hornetClip = audio.clip;
    }

    // Use this for initialization
    void Start()
    {
        scoreScript = GetComponent<Score>();
		healthScript = GetComponent<Health>();
        // Runs after the two lookups because it writes into Score and Health, and it may start
        // loading another level.
        LoadPrefs();
		StartCoroutine(PauseCoroutine());
        // Font size scales with screen width from 30 at 900 pixels: at 1310 pixels, 1310 / 900 *
        // 30 = 43.67, which Convert.ToInt32 rounds to 44.
        int fontSize = System.Convert.ToInt32(Screen.width / 900.0f * 30.0f);
        textGUIStyleBestScore.fontSize = fontSize;
        textGUIStyleGameInfo.fontSize = fontSize;

        if (GetComponent<MouseLook>() != null)
        {
            mouseLookState = GetComponent<MouseLook>().enabled;
        }

    }

    void OnLevelWasLoaded(int level)
    {

        if (Debug.isDebugBuild)
            Debug.Log("level " + level + " was loaded");
    }

	 void ShowSettings()
	{
        // Every rect in this class is a fraction of a 1310 by 630 reference layout, so it
        // stretches with the screen; this back button sits where the pause and statistics buttons
        // are.
        float x1 = Screen.width * (20.0f / 1310.0f);
        float y1 = Screen.height * (20.0f / 630.0f);
        float w1 = Screen.width * (140.0f / 1310.0f);
        float h1 = Screen.height * (110.0f / 630.0f);
        // back button
		if (GUI.Button(
            new Rect(
                x1,
                y1, 
                w1,
                h1),
                string.Empty,
                textGUIStyleBack))
		{
			settings = false; 
            audio.PlayOneShot(buttonClip);
		}

		// setup all available graphics settings buttons
		string[] levels = QualitySettings.names;
		
		// Only odd indices get a button, and because i / 2 is integer division each one gets its
		// own row: i = 1 gives 1.2 / 6.3, about 19% down the screen, i = 3 gives 2.2 / 6.3, about
		// 35%, i = 5 about 51%.
		for (int i=1;i<levels.Length;i+=2)
		{
          float x = Screen.width * (500.0f / 1310.0f);
          float y = Screen.height * ((1.2f + i / 2) / 6.3f);
          float w = Screen.width * (300.0f / 1310.0f);
          float h = Screen.height * (100.0f / 630.0f);
		
		  Debug.Log("level " + levels[i]);
	    
			if (GUI.Button(
			    new Rect(
                   x,
                   y,
                   w,
                   h),
                   string.Empty,
                   textGUIStyleQuality))
			{
        // The index is the position in QualitySettings.names, and passing true also applies the
        // settings that are costly to change.
        QualitySettings.SetQualityLevel(i, true);
        audio.PlayOneShot(buttonClip);

      }
		}
	}

    void OnGUI()
    {
        // Three mutually exclusive views: the main pause menu, the settings page, or, whenever
        // paused is false, only the pause button.
        if (paused && !settings)
        {
            float x1 = Screen.width * (500.0f / 1310.0f);
            float y1 = Screen.height * (160.0f / 630.0f);
            float w1 = Screen.width * (300.0f / 1310.0f);
            float h1 = Screen.height * (100.0f / 630.0f);

            float x2 = Screen.width * (1150.0f / 1310.0f);
            float y2 = Screen.height * (20.0f / 630.0f);
            float w2 = Screen.width * (140.0f / 1310.0f);
            float h2 = Screen.height * (110.0f / 630.0f);

            float x3 = Screen.width * (500.0f / 1310.0f);
            float y3 = Screen.height * (295.0f / 630.0f);
            float w3 = Screen.width * (300.0f / 1310.0f);
            float h3 = Screen.height * (100.0f / 630.0f);

            float x4 = Screen.width * (510.0f / 1310.0f);
            float y4 = Screen.height * (50.0f / 630.0f);
            float w4 = Screen.width * (300.0f / 1310.0f);
            float h4 = Screen.height * (100.0f / 630.0f);

            float x5 = Screen.width * (100.0f / 1310.0f);
            float y5 = Screen.height * (570.0f / 630.0f);
            float w5 = Screen.width * (200.0f / 1310.0f);
            float h5 = Screen.height * (70.0f / 630.0f);

            float x6 = Screen.width * (20.0f / 1310.0f);
            float y6 = Screen.height * (20.0f / 630.0f);
            float w6 = Screen.width * (140.0f / 1310.0f);
            float h6 = Screen.height * (110.0f / 630.0f);

            float x7 = Screen.width * (500.0f / 1310.0f);
            float y7 = Screen.height * (430.0f / 630.0f);
            float w7 = Screen.width * (300.0f / 1310.0f);
            float h7 = Screen.height * (100.0f / 630.0f);

            // All buttons are drawn before any click is handled, so a click that changes paused or
            // settings only changes the layout on the next OnGUI pass.
            bool resume = GUI.Button(
                new Rect(
                    x1,
                    y1,
                    w1,
                    h1),
                    string.Empty,
                    textGUIStyleResume);

            bool save = GUI.Button(
                new Rect(
                    x3,
                    y3,
                    w3,
                    h3),
                    string.Empty,
                    textGUIStyleSave);

            // GetInt gives 0 when BestScore has never been stored.
            int bestScoreValue = PlayerPrefs.GetInt("BestScore");
            GUI.Label(new Rect(x4,
                y4,
                w4,
                h4),
                "Best score: " + bestScoreValue,
                textGUIStyleBestScore);


            GUI.Label(new Rect(x5,
                y5, 
                w5,
                h5),
                gameInfo,
                textGUIStyleGameInfo);

            bool statisticsButton = GUI.Button(
                new Rect(
                    x6,
                    y6,
                    w6,
                    h6),
                    string.Empty,
                    textGUIStyleStatitistics);

            if(statisticsButton)
            {
                statistics = !statistics;
                audio.PlayOneShot(buttonClip);
            }

            bool settingsButton = GUI.Button(
                new Rect(x7,
                    y7,
                    w7,
                    h7),
                    string.Empty,
                    textGUIStyleSettings);

            if (settingsButton)
            {
				// Takes effect on the next OnGUI pass, which routes to ShowSettings.
				settings = true;					
				audio.PlayOneShot(buttonClip);
            }

            bool facebook = GUI.Button(
                new Rect(
                    x2,
                    y2,
                    w2,
                    h2),
                    string.Empty,
                    textGUIStyleFacebook);

            if(facebook)
            {
                audio.PlayOneShot(buttonClip);
                Application.OpenURL("https://studio.example/page");
            }

            if (resume)
            {
                audio.PlayOneShot(buttonClip);
                // With the game paused, Time.timeScale is 0, so after paused is cleared
                // PauseGame's guard skips the flip and it runs the resume path: time scale
                // restored, scripts and audio back on.
                paused = false;
                PauseGame();
            }

            if (save)
            {
                audio.PlayOneShot(buttonClip);
                paused = false;
                // PauseGame runs before ExitCoroutine starts because WaitForSeconds counts scaled
                // time and would never finish at a time scale of 0.
                PauseGame();
                SavePrefs();
                StartCoroutine(ExitCoroutine());

            }

            // Bands are half-open: a best score of 70 picks textGUIAchievment70 and 69 picks
            // textGUIAchievment30, and anything under 30, including a missing score read as 0,
            // picks textGUIAchievmentNone.
            if (statistics)
            {
                int bestScore = PlayerPrefs.GetInt("BestScore");

                float xStat = Screen.width * (300.0f / 1310.0f);
                float yStat = Screen.height * (150.0f / 630.0f);
                float wStat = Screen.width * (700.0f / 1310.0f);
                float hStat = Screen.height * (250.0f / 630.0f);


                GUIStyle statisticsStyle = null;
                if(bestScore < 30)
                {
                    statisticsStyle = textGUIAchievmentNone;

                }else if(bestScore >= 30 && bestScore < 70)
                {
                    statisticsStyle = textGUIAchievment30;

                }else if(bestScore >= 70 && bestScore < 120)
                {
                    statisticsStyle = textGUIAchievment70;

                }else if(bestScore >= 120 && bestScore < 170)
                {
                    statisticsStyle = textGUIAchievment120;

                }else if(bestScore >= 170 && bestScore < 200)
                {
                    statisticsStyle = textGUIAchievment170;

                }else if(bestScore >= 200 && bestScore < 230)
                {
                    statisticsStyle = textGUIAchievment200;

                }else if (bestScore >= 230 && bestScore < 250)
                {
                    statisticsStyle = textGUIAchievment230;

                }else if(bestScore >= 250)
                {
                    statisticsStyle = textGUIAchievment250;

                }
                // The panel is a button only so a click plays the button sound; clicking it
                // changes nothing else.
                bool achievments = GUI.Button(
                    new Rect(
                            xStat,
                            yStat,
                            wStat,
                            hStat),
                        string.Empty,
                        statisticsStyle);

                if(achievments)
                {
                    audio.PlayOneShot(buttonClip);
                }


            }

        }
        else if (paused && settings)
		{
				ShowSettings();
        }
        else
        {
            float xPause = Screen.width * (20.0f / 1310.0f);
            float yPause = Screen.height * (20.0f / 630.0f);
            float wPause = Screen.width * (140.0f / 1310.0f);
            float hPause = Screen.height * (110.0f / 630.0f);
            bool pause = GUI.Button(
                new Rect(xPause,
                    yPause,
                    wPause,
                    hPause),
                    string.Empty,
                    textGUIStylePause);

            if (pause)
            {
                audio.PlayOneShot(buttonClip);
                PauseGame();
            }
        }
    }

    IEnumerator ExitCoroutine()
    {
       
       // In the editor and web player, where quitting does nothing, the current level is reloaded
       // instead, and its Start runs LoadPrefs on the save just written.
       yield return new WaitForSeconds(0.5f);
       if (Application.isWebPlayer
              || Application.isEditor)
       {
          Application.LoadLevel(Application.loadedLevel);
       }
       else
       {
          Application.Quit();
       }

    }

    // the coroutine 
    IEnumerator PauseCoroutine()
    {

        // yield return null resumes every frame even at a time scale of 0, so P can unpause as
        // well as pause, and GetKeyDown makes one press toggle once.
        while (true)
        {
            // Press P to pause the game
            if (Input.GetKeyDown(KeyCode.P))
                PauseGame();

          yield return null;
    }
    }

    /// <summary>
    /// When time was stopped elsewhere (Time.timeScale 0 while paused is false), the flag is left
    /// alone but the rest still runs with paused false, which sets Time.timeScale back to the
    /// stored value and re-enables everything.
    /// </summary>
    public void PauseGame()
    {
        //only toggles when the time isn't stopped by something else
        if(Time.timeScale != 0 || paused)
        {
            //this code will pause and unpause the game
            paused = !paused;

        }
        if (paused)
        {
            //prints out a message if it is in debug mode
            if (Debug.isDebugBuild)
                Debug.Log("Pausing");
        }
        else if (Debug.isDebugBuild)
        {
            //prints out a message if it is in debug mode
            Debug.Log("Resuming");
        }
      //finds the game object with the camera tag
        GameObject go = GameObject.FindWithTag("MainCamera");
        //enables or disables the camera follow script
        go.GetComponent<SmoothFollowCS>().enabled = !paused;
        //if it is paused then apply 0 to the time scale
        //sets it back to it's origional time scale if not
        Time.timeScale = paused ? 0 : timeScale;
        //enables or disables the player's scripts
        PlayerControlCS playerControl = GetComponent<PlayerControlCS>();
        // Each player script is optional; those present are disabled while paused and re-enabled
        // on resume.
        if (playerControl != null)
            playerControl.enabled = !paused;
        KickCS kick = GetComponent<KickCS>();
        if (kick != null)
            kick.enabled = !paused;
        StingCS sting = GetComponent<StingCS>();
        if (sting != null)
            sting.enabled = !paused;
		Health health = GetComponent<Health>();
		if (health != null)
			health.enabled = !paused;
		Score score = GetComponent<Score>();
		if (score != null)
			score.enabled = !paused;
        if (mouseLookState && GetComponent<MouseLook>() != null)
        {
          //sets the bool for object to global mouse look state
            GetComponent<MouseLook>().enabled = !paused;
        }
        //If the bool is true it sets the clip to be played 
        //if the bool is false it sets the music to the hornet clip
        if (paused && pauseMusicClip != null)
        {
            // Play below starts the selected clip from its beginning, so on resume the original
            // clip restarts rather than continuing where it was.
            audio.clip = pauseMusicClip;
        }
        else if (!paused)
        {
            audio.clip = hornetClip;
            // A pause without its own clip disabled the source.
            audio.enabled = true;
        }
        else
    {
            //without a pause clip the audio source is disabled
            //and will not play the clip 
            audio.enabled = !paused;
        }
        //the audio source comp script is true and plays...
        //...the selected audio clip
        if (audio.enabled)
        {
          audio.Play();
        }


        //disables the camera's audio source while paused
        go.audio.enabled = !paused;
        //finds the audio sources componenets of the camera
        //this is used to disable the audio play back 
        AudioSource[] audioSources = go.GetComponentsInChildren<AudioSource>();
        //for every sound it detects it will disable it...
        //...so any audio from the players are disabled.
        foreach (AudioSource source in audioSources)
        {

          // GetComponentsInChildren also returns the camera's own AudioSource, so it gets the same
          // setting as on the line above.
          source.enabled = !paused;
      }
    }

    // Save game data and progress
    void SavePrefs()
    {
        // Writes a single save slot whose keys are overwritten in place; it needs both Score and
        // Health on this object, unlike LoadPrefs, which checks for them.
        if (Debug.isDebugBuild)
            Debug.Log("SavePrefs");

        // Player pos and rotation
        PlayerPrefs.SetFloat("PlayerPosX", transform.position.x);
        PlayerPrefs.SetFloat("PlayerPosY", transform.position.y);
        PlayerPrefs.SetFloat("PlayerPosZ", transform.position.z);

        PlayerPrefs.SetFloat("PlayerRotX", transform.eulerAngles.x);
        PlayerPrefs.SetFloat("PlayerRotY", transform.eulerAngles.y);
        PlayerPrefs.SetFloat("PlayerRotZ", transform.eulerAngles.z);

        // captured cells
        PlayerPrefs.SetInt("cells", scoreScript.cells);

        // food resources
        PlayerPrefs.SetInt("food", scoreScript.food);

        // captured kids
        PlayerPrefs.SetInt("kids", scoreScript.kids);

		// player health
		PlayerPrefs.SetInt("health", healthScript.curHealth);

        // current level
        PlayerPrefs.SetInt("level", Application.loadedLevel);

        // Writes the keys to disk right away, so the save survives the quit that ExitCoroutine may
        // perform.
        PlayerPrefs.Save();
    }

    // load game data and progress
    void LoadPrefs()
    {
        // PlayerPosX marks a pending save; the other keys are read without their own checks, so
        // any missing one comes back as 0.
        if (PlayerPrefs.HasKey("PlayerPosX")) // simple way of checking the key exists
        {
            if (Debug.isDebugBuild)
                Debug.Log("LoadPrefs");

            // Retrieve player pos and rot
            Vector3 pos = new Vector3(
                PlayerPrefs.GetFloat("PlayerPosX"),
                PlayerPrefs.GetFloat("PlayerPosY"),
                PlayerPrefs.GetFloat("PlayerPosZ"));

            Vector3 rot = new Vector3(
                PlayerPrefs.GetFloat("PlayerRotX"),
                PlayerPrefs.GetFloat("PlayerRotY"),
                PlayerPrefs.GetFloat("PlayerRotZ"));

            transform.position = pos;
            transform.eulerAngles = rot;

            if (scoreScript != null)
            {
                // restore number of captured cells
                scoreScript.cells = PlayerPrefs.GetInt("cells");

                // restore stored food resources
                scoreScript.food = PlayerPrefs.GetInt("food");

                // restore current number of kids
                scoreScript.kids = PlayerPrefs.GetInt("kids");
            }

			// restore player health
			if(healthScript != null)
			{
				healthScript.curHealth = PlayerPrefs.GetInt("health");
			}

            int savedLevel = PlayerPrefs.GetInt("level");
            // After LoadLevel, the new level's Start runs LoadPrefs again. It then finds the levels
            // equal and clears the keys.
            if (Application.loadedLevel != savedLevel)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Switching to level " + savedLevel + " from level " + Application.loadedLevel);

                Application.LoadLevel(savedLevel);
            }
            else
            {
                // Deleting the keys makes the save one-shot: later Starts find no PlayerPosX and
                // load nothing. The level key stays, but it is read only when PlayerPosX exists,
                // and BestScore is never touched.
                PlayerPrefs.DeleteKey("PlayerPosX");
                PlayerPrefs.DeleteKey("PlayerPosY");
                PlayerPrefs.DeleteKey("PlayerPosZ");

                PlayerPrefs.DeleteKey("PlayerRotX");
                PlayerPrefs.DeleteKey("PlayerRotY");
                PlayerPrefs.DeleteKey("PlayerRotZ");

                PlayerPrefs.DeleteKey("cells");
                PlayerPrefs.DeleteKey("food");
                PlayerPrefs.DeleteKey("kids");
                PlayerPrefs.DeleteKey("health");
            }
        }
    }
}
