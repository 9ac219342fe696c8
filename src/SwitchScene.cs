/*
 * Carries the player's counters, health and any captured object from one level to the next when
 * the player enters a gate. OnTriggerEnter takes the destination from digits in the gate's tag,
 * SavePrefs writes the state under PlayerPrefs keys prefixed with Level, and the level is loaded.
 * After a level load, OnLevelWasLoaded calls LoadPrefs. LoadPrefs reads the keys through
 * CachePrefs, clears every stored preference except BestScore, writes the counters back and
 * rebuilds the captured object, and the object is then moved to SpawnLocation. init looks up Score
 * and Health on first use for both SavePrefs and OnLevelWasLoaded.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class SwitchScene : MonoBehaviour
{
    /// <summary>
    /// Fallback prefabs, chosen by the captured object's name in LoadPrefs when no NPC type was
    /// stored or no NpcManager is found.
    /// </summary>
    public GameObject SliverPrefab;
    public GameObject Sliver2Prefab;
    public GameObject BeeLarvaePrefab;

    // trigger target level, default = 2
    public int TargetLevel = 2;

    // spawn location
    public Transform SpawnLocation;

    private Score scoreScript;
    private Health healthScript;
    /// <summary>
    /// Copies that CachePrefs reads from PlayerPrefs and LoadPrefs writes into Score and Health.
    /// </summary>
    private int cells;
    private int kids;
    private int food;
	private int health;

    /// <summary>
    /// Set by CachePrefs only when LevelCells exists, which means a Score component was present at
    /// save time; LoadPrefs clears it once applied.
    /// </summary>
    private bool dataFromOldLevel = false;

    /// <summary>
    /// A non-empty goTag marks a stored capture; goType stays empty when the captured object had no
    /// ObjectProperties, which sends LoadPrefs to the prefab fallback.
    /// </summary>
    private string goType = string.Empty;
    private string goName = string.Empty;
    private string goTag = string.Empty;

    /// <summary>
    /// Falls back to TargetLevel when a gate tag yields 0; currentLevel is only used in log
    /// messages.
    /// </summary>
    private int targetLevel = 0;
    private int currentLevel = 1;

    private void init()
    {
        // look up the components only once
        if (scoreScript == null)
        {
            scoreScript = GetComponent<Score>();
        }

        if (healthScript == null)
        {
            healthScript = GetComponent<Health>();
        }
    }

    // Use this for initialization
    void Start()
    {
        targetLevel = TargetLevel;
        currentLevel = Application.loadedLevel;

        if (Debug.isDebugBuild)
            Debug.Log(
				"Starting " + 
				GetInstanceID()
				+ " name = " + name
				+ " level = " + currentLevel);
    }

    void OnLevelWasLoaded(int level)
    {
        if (Debug.isDebugBuild)
            Debug.Log(
				"level " + level + 
				" was loaded, GO = " + GetInstanceID()
				+ " name = " + name);

        // The level was loaded, but did the game restart it ?
        init();
        // LoadPrefs never moves the transform, so when SpawnLocation is set the object always ends
        // up there.
        LoadPrefs();

        // reset bee's location
        if (SpawnLocation != null)
        {
            transform.position = SpawnLocation.position;
        }
    }

    //Moving to another level by a gate
    void OnTriggerEnter(Collider other)
    {
        // trigger indicator is "gate"
        if (other.tag.Contains("gate"))
        {
            // The first run of digits in the tag: gate3 gives 3, gate12b4 gives 12. A tag with no
            // digits, or with 0, yields 0 and falls back to TargetLevel, so level 0 is never
            // reached through a gate tag.
            targetLevel = GetNumber(other.tag);

            // tag give the target level invalid, use default target level
            if (targetLevel == 0)
            {
                targetLevel = TargetLevel;
            }
            
            if (Debug.isDebugBuild)
                Debug.Log("Moving to another level " + targetLevel);

            // Saved before the object is deactivated and the level requested, so the keys exist
            // when LoadPrefs looks for them after the load.
            SavePrefs();

            // deactivating gameobject
            if (Debug.isDebugBuild)
                Debug.Log("Deactivating " + GetInstanceID() + " name = " + name);

            this.enabled = false;
            gameObject.SetActive(false);

            // switch to next level
            Application.LoadLevel(targetLevel);
        }
    }

    // cells that the player has captured.
    void SavePrefs()
    {
        if (Debug.isDebugBuild)
            Debug.Log("SavePrefs before loading level " + targetLevel);

        // make sure init() is called
        init();

        if (scoreScript != null)
        {
            // store data for next leve loading
            PlayerPrefs.SetInt("LevelCells", scoreScript.cells);
            if (Debug.isDebugBuild)
            Debug.Log("stored LevelCells as " + scoreScript.cells);
            PlayerPrefs.SetInt("LevelFood", scoreScript.food);
            PlayerPrefs.SetInt("LevelKids", scoreScript.kids);

            //Store captured game object info
            if (scoreScript.captured)
            {
                // capturedGO is read only when captured is true; the type key is written only if
                // ObjectProperties exists, while name and tag are always written for a capture.
                ObjectProperties prop = scoreScript.capturedGO.GetComponent<ObjectProperties>();
                if (prop != null)
                {
                    // LoadPrefs parses this text back as NpcType, so it must be the name of an
                    // NpcType member.
                    PlayerPrefs.SetString("LevelCapturedGOType", prop.Type.ToString());
                }

                PlayerPrefs.SetString("LevelCapturedGOName", scoreScript.capturedGO.name);
                PlayerPrefs.SetString("LevelCapturedGOTag", scoreScript.capturedGO.tag);
            }
        }
        else if (Debug.isDebugBuild)
        {
            Debug.Log("score script is null ");
        }

        if (healthScript != null)
        {
            PlayerPrefs.SetInt("LevelHealth", healthScript.curHealth);
        }
        else if (Debug.isDebugBuild)
        {
            Debug.Log("health script is null ");
        }
        PlayerPrefs.Save();
    }


    void CachePrefs()
    {
        // simple way of checking the key exists
        if (PlayerPrefs.HasKey("LevelCells"))
        {
            if (Debug.isDebugBuild)
                Debug.Log("LoadPrefs after level " + currentLevel + " loading");

            cells = PlayerPrefs.GetInt("LevelCells");
            if (Debug.isDebugBuild)
            Debug.Log("load LevelCells as " + cells);
            food = PlayerPrefs.GetInt("LevelFood");
            kids = PlayerPrefs.GetInt("LevelKids");
            // Read under the LevelCells check, so it comes back as 0 if LevelHealth was never
            // written because Health was missing at save time.
            health = PlayerPrefs.GetInt("LevelHealth");

            dataFromOldLevel = true;
        }

        // cache saved captured GO's info
        if (PlayerPrefs.HasKey("LevelCapturedGOTag"))
        {
            // Cached independently of LevelCells, but applied only when dataFromOldLevel is set.
            goName = PlayerPrefs.GetString("LevelCapturedGOName");
            goTag = PlayerPrefs.GetString("LevelCapturedGOTag");

            if (PlayerPrefs.HasKey("LevelCapturedGOType"))
            {
                goType = PlayerPrefs.GetString("LevelCapturedGOType");
            }
            
            if (Debug.isDebugBuild)
                Debug.Log("Before restore captured object " + goName + " : " + goTag + " : " + goType );
        }
    }

    // load game data and progress
    void LoadPrefs()
    {
        CachePrefs();

        if (dataFromOldLevel)
        {
            // restore some data stored in the last level
            if (scoreScript == null) if (Debug.isDebugBuild) Debug.Log("score script null");
            // Resetting the flag here, together with DeleteAll below, means a second LoadPrefs
            // call finds nothing to apply.
            dataFromOldLevel = false;

            int bestScore = PlayerPrefs.GetInt("BestScore");
            // clear remembered info
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("BestScore", bestScore);

            //### restore global cells info
            if (Debug.isDebugBuild)
                Debug.Log("Loading game data...");

            // Needs both Score and Health on this object; the check above only logs when Score is
            // missing.
            scoreScript.cells = cells;
            if (Debug.isDebugBuild)
                Debug.Log("Loading cells = " + scoreScript.cells);
            scoreScript.food = food;
            scoreScript.kids = kids;

			healthScript.curHealth = health;

            //### restore captured game object

            if (goTag != string.Empty)
            {
                GameObject npcGO = null;

                // handle those npcs(slivers, bee lavarae)
                if (goType != string.Empty)
                {
                    // Enum.Parse throws if the stored text is not an NpcType member name.
                    NpcType type = (NpcType)System.Enum.Parse(
                    typeof(NpcType), goType);

                    GameObject gmGO = GameObject.Find("GameManager");
                    NpcManager npcMgr = null;
                    if (gmGO != null)
                    {
                        npcMgr = gmGO.GetComponent<NpcManager>();
                    }
                    else if (Debug.isDebugBuild)
                        Debug.LogError("Game Manager is null");

                    if (npcMgr == null)
                    {
                        if (Debug.isDebugBuild)
                            Debug.LogError("npc manager is null");
                    }
                    else
                    {
                        // The NpcManager path takes priority; the prefab fallback below runs only
                        // when no type was saved or the manager is unavailable.
                        npcGO = npcMgr.CreateSingleNpc(type);
                        if (Debug.isDebugBuild)
                            Debug.Log("After restore captured object " + goName
                                + " : " + goTag + " : " + goType);
                    }
                }

                //Store captured game object info
                if (npcGO == null)
                {
                    //cells and traps
                    if (goTag.Contains("cell") || goTag.Contains("trofi"))
                    {
                        // Sliver_02 is tested before Sliver because Sliver_02 also contains Sliver
                        // and would otherwise spawn the plain Sliver prefab.
                        if (goName.Contains("Sliver_02"))
                        {
                            if (Sliver2Prefab != null)
                            {
                                // Fallback objects are created at the world origin with no
                                // rotation.
                                npcGO = (GameObject)Instantiate(Sliver2Prefab, Vector3.zero, Quaternion.identity);
                            }
                            else if (Debug.isDebugBuild)
                                Debug.LogError("Sliver2Prefab is null!");

                        }
                        else if (goName.Contains("Sliver"))
                        {
                            if (SliverPrefab != null)
                                npcGO = (GameObject)Instantiate(SliverPrefab, Vector3.zero, Quaternion.identity);
                            else if (Debug.isDebugBuild)
                                Debug.LogError("SliverPrefab is null!");
                        }
                        else if (goName.Contains("Bee_larvae"))
                        {
                            if (BeeLarvaePrefab != null)
                                npcGO = (GameObject)Instantiate(BeeLarvaePrefab, Vector3.zero, Quaternion.identity);
                            else if (Debug.isDebugBuild)
                                Debug.LogError("BeeLarvaePrefab is null!");
                        }
                    }
                }

                // Only runs when one of the paths above produced an object; otherwise the stored
                // capture is dropped, since the keys are already deleted.
                if (npcGO != null)
                {
                    scoreScript.CaptureOther(npcGO);
                }
            }
        }
    }

    // get number from a string
    int GetNumber(string tag)
    {
        int Number = 0;
        try
        {
            // A tag with no digits, or a number too large for int, makes int.Parse throw; the
            // exception is logged and 0 is returned.
            string Value = Regex.Match(tag, @"\d+").Value;
            Number = int.Parse(Value);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex);
        }
        return Number;
    }
}
