/*
 * Tracks the campaign's current section and level and how far the player has unlocked, saving
 * progress in PlayerPrefs under "World<n>" (highest unlocked level of section n), "SavedSection",
 * "LastSectionPlayed" and "LastLevelPlayed". Awake copies the saved progress into the
 * GameLevelsScriptableObject's section data. The Load methods set the current position, validate
 * it with CanLoadLevel, load the environment's background scene and then the level scene as an
 * overlay, and fire levelLoaded listeners once the overlay is in. Section and level numbers are
 * 1-based, so list indexes subtract one.
 */
using UnityEngine;
using System.Collections;

public class LevelManager : MonoBehaviour {

    
    void Awake()
    {
       // A value of -1 asks Unity to use the platform's default frame rate.
       Application.targetFrameRate = -1;
       if(PlayerPrefs.HasKey(savedSectionKey))
        {
            mCurrentUnlockedSection = PlayerPrefs.GetInt(savedSectionKey);

            // A saved section of 1 or less is raised to 2, the field's default, so sections 1 and
            // 2 always pass IsLevelUnlocked's section check.
            if(mCurrentUnlockedSection <= 1)
            {
                mCurrentUnlockedSection = 2;
            }
        }

        // Sections are keyed by position: the first reads "World1", the second "World2". A missing
        // key is saved as 1, so the first level of each section starts unlocked.
        int section = 1;
        foreach (var sectionData in mGameLevelsScriptableObject.Sections)
        {
            string playerPrefsSectionName = "World" + section;
            if (PlayerPrefs.HasKey(playerPrefsSectionName))
            {
                sectionData.unlockedLevel = PlayerPrefs.GetInt(playerPrefsSectionName);
            }
            else
            {
                PlayerPrefs.SetInt(playerPrefsSectionName, 1);
                sectionData.unlockedLevel = 1;
            }
            section++;
        }
    }

    void Start()
    {
        StartCoroutine(DelayedStartCoroutine());
    }

    void Update()
    {
        //DEBUG
        if (Input.GetKeyDown(KeyCode.L))//[DEBUG] unlock everything if l is pressed
        {
            UnlockEverything();
        }

        if (Input.GetKeyDown(KeyCode.D))//[DEBUG] delete player prefs
        {
            PlayerPrefs.DeleteAll();
        }
    }

    IEnumerator DelayedStartCoroutine()
    {
        yield return new WaitForEndOfFrame();
    }

    void LoadLevelAndBackground()
    {
        /*******NOTE: This is the order level scene loading happens.  This method first kicks off loading the background then it calls LoadLevel
            which loads the level scene as an overlay
        */

        System.Action<UnityLib.SceneViewController> onLevelLoaded = (scene) =>
        {
            DispatchLevelLoaded();
        };

        // The level name is read when the background finishes loading, using mCurrentSection and
        // mCurrentLevel as they are at that moment, not as they were when this method was called.
        System.Action<UnityLib.SceneViewController> LoadLevel = (scene) =>
        {
            Managers.Scene.LoadScene(GetLevelString(mCurrentSection, mCurrentLevel),
                new SS.SceneLoadConfig() { TransitionType = SS.SceneTransitionType.None, LoadCompleteCallback = onLevelLoaded },
                new UnityLib.SceneConfig() { IsOverlay = true });
        };

        // GetCurrentEnvironmentSettings returns null when the current position fails CanLoadLevel,
        // so an invalid position stops here before any scene load starts or mLoadedALevel is set.
        if (GetCurrentEnvironmentSettings() == null)
        {
            Debug.LogError("Environment settings is not set, cannot load level");
            return;
        }
        string currentScene = GetCurrentEnvironmentSettings().BackgroundSceneName;
        //load the current level
        Managers.Scene.LoadScene(currentScene,
            new SS.SceneLoadConfig()
            {
                TransitionType = SS.SceneTransitionType.LoadedScene,
                LoadCompleteCallback = LoadLevel
            },
            null);
        // Set as soon as the background load is requested, not when loading completes.
        mLoadedALevel = true;
    }

    /// <summary>
    /// Resumes the highest unlocked level of the furthest unlocked section. For example, with
    /// mCurrentUnlockedSection 2 and the second section's unlockedLevel 5, this loads section 2,
    /// level 5. If there are fewer sections than that, level stays 1, CanLoadLevel fails and the
    /// player goes to CampaignSelect.
    /// </summary>
    public void LoadLastLevel()
    {
        /*Fail safe if none of level selection is hooked up correctly*/
        int level = 1;
        if(mGameLevelsScriptableObject.Sections.Count >= mCurrentUnlockedSection)
        {
            level = mGameLevelsScriptableObject.Sections[mCurrentUnlockedSection - 1].unlockedLevel;
        }
        if (CanLoadLevel(mCurrentUnlockedSection, level) == false)
        {
            Managers.Scene.LoadScene(Scenes.Names.CampaignSelect.ToString(),
                new SS.SceneLoadConfig()
                {
                    TransitionType = SS.SceneTransitionType.LoadedScene
                });
            return;
        }
        LoadLevel(mCurrentUnlockedSection, level);
           
    }

    /// <summary>
    /// Both values default to 1, and the saved level is read only when the saved section exists in
    /// the catalog.
    /// </summary>
    public void LoadLastPlayedLevel()
    {
        // Fail safe if last played level somehow is out of scopee
        int level = 1;
        int section = 1;
        if(PlayerPrefs.HasKey(lastSectionPlayed))
        {
            section = PlayerPrefs.GetInt(lastSectionPlayed);
        }
        if(mGameLevelsScriptableObject.Sections.Count >= section && PlayerPrefs.HasKey(lastLevelPlayed))
        {
            level = PlayerPrefs.GetInt(lastLevelPlayed);
        }
        if (CanLoadLevel(section, level) == false)
        {
            Managers.Scene.LoadScene(Scenes.Names.CampaignSelect.ToString(),
                new SS.SceneLoadConfig()
                {
                    TransitionType = SS.SceneTransitionType.LoadedScene
                });
            return;
        }
        LoadLevel(section, level);
    }

    /// <summary>
    /// The position is stored before the check because CanLoadLevel's warning prints the fields, so
    /// it reports the requested numbers.
    /// </summary>
    public void LoadLevel(int section, int level)
    {
        mCurrentLevel = level;
        mCurrentSection = section;
        if (CanLoadLevel(mCurrentSection, mCurrentLevel) == false)
        {
            return;
        }
        // A request is recorded as last played only when it passes validation.
        PlayerPrefs.SetInt(lastSectionPlayed, section);
        PlayerPrefs.SetInt(lastLevelPlayed, level);
        LoadLevelAndBackground();
    }

    /// <summary>
    /// Advances and unlocks before loading. Example: if section 1 has 10 levels and the player
    /// finishes level 10, mCurrentLevel becomes 11 and UnlockLevel(1, 11) runs. Because 10 &lt; 11,
    /// the position wraps to section 2, level 1, and UnlockLevel(2, 1) then raises the unlocked
    /// section. In the last section no wrap happens, so the level past the end is unlocked,
    /// CanLoadLevel fails, and CampaignSelect loads.
    /// </summary>
    public void LoadNextLevel()
    {
        mCurrentLevel++;
        if (mGameLevelsScriptableObject.Sections.Count > mCurrentSection)
        {
            UnlockLevel(mCurrentSection, mCurrentLevel);

            //end of the section
            if (mGameLevelsScriptableObject.Sections[mCurrentSection - 1].Levels.Count < mCurrentLevel)
            {
                mCurrentLevel = 1;
                mCurrentSection++;
            }
        }

        UnlockLevel(mCurrentSection, mCurrentLevel);

        //if no lvls left. return to main menu    
        if (CanLoadLevel(mCurrentSection, mCurrentLevel) == false)
        {
            Debug.LogWarning("Cannot load next level. Returning to main scene");
            Managers.Scene.LoadScene(Scenes.Names.CampaignSelect.ToString());
            return;
        }

        // The first level of a new section is never loaded directly. Section 2 goes to its level
        // select if the "CreationTutorial" key exists, otherwise to MainMenu with "Tutorial" as
        // scene data. Other sections go to CampaignSelect.
        if (mCurrentLevel == 1)
        {
            if (mCurrentSection == 2)
            {
                if (PlayerPrefs.HasKey("CreationTutorial"))
                {
                    Managers.Scene.LoadScene(Scenes.Names.LevelSelectScreenSection2.ToString());
                }
                else
                {
                    Managers.Scene.LoadScene(Scenes.Names.MainMenu.ToString(),
                    new SS.SceneLoadConfig()
                    {
                        TransitionType = SS.SceneTransitionType.LoadedScene
                    },
                    new UnityLib.SceneConfig()
                    {
                        Data = "Tutorial"
                    });
                }
            } 
            else
            {
                Managers.Scene.LoadScene(Scenes.Names.CampaignSelect.ToString());
            }
            
        }
        else
        {
            LoadLevelAndBackground();
        }
    }
    /// <summary>
    /// Unlocks what LoadNextLevel would reach, without loading anything. At a section's end it
    /// unlocks one past the last level, then level 1 of the next section. UnlockLevel records last
    /// played itself, so the early return below still leaves that end-of-section pair saved.
    /// </summary>
    public void UnlockNextLevel()
    {
        int level = mCurrentLevel + 1;
        int section = mCurrentSection;
        if (mGameLevelsScriptableObject.Sections[mCurrentSection - 1].Levels.Count < level)
        {
            UnlockLevel(section, level);
            level = 1;
            section++;
        }
        if (mGameLevelsScriptableObject.Sections.Count < section)
        {
            Debug.LogWarning("Cannot unlock next level.");
            return;
        }
        UnlockLevel(section, level);
        PlayerPrefs.SetInt(lastSectionPlayed, section);
        PlayerPrefs.SetInt(lastLevelPlayed, level);
    }
    /// <summary>
    /// Unlock values only rise. Example: UnlockLevel(3, 2) with mCurrentUnlockedSection 2 saves
    /// section 3, and raises the third section's unlockedLevel from 1 to 2. A section beyond the
    /// catalog still raises mCurrentUnlockedSection but skips the level data.
    /// </summary>
    private void UnlockLevel(int sectionNum, int levelNum)
    {
        if(mCurrentUnlockedSection < sectionNum)
        {
            mCurrentUnlockedSection = sectionNum;
            PlayerPrefs.SetInt(savedSectionKey, mCurrentUnlockedSection);
        }
        if (mGameLevelsScriptableObject.Sections.Count >= sectionNum && mGameLevelsScriptableObject.Sections[sectionNum - 1].unlockedLevel < levelNum)
        {
            mGameLevelsScriptableObject.Sections[sectionNum - 1].unlockedLevel = levelNum;
            PlayerPrefs.SetInt(("World" + sectionNum), levelNum);
        }
        /*Always save the section and level the user is on*/
        PlayerPrefs.SetInt(lastSectionPlayed, sectionNum);
        PlayerPrefs.SetInt(lastLevelPlayed, levelNum);
    }

    public void ReloadLevel()
    {
        LoadLevelAndBackground();
    }

    /// <summary>
    /// Uses the background of the current section's first level, or of the first section's first
    /// level when the current position is invalid. It then overlays mRealLevelName instead of the
    /// catalog's level name.
    /// </summary>
    public void LoadLevelBG()
    {
        System.Action<UnityLib.SceneViewController> onLevelLoaded = (scene) =>
        {
            DispatchLevelLoaded();
        };

        System.Action<UnityLib.SceneViewController> LoadLevel = (scene) =>
        {
            Managers.Scene.LoadScene(mRealLevelName,
                new SS.SceneLoadConfig() { TransitionType = SS.SceneTransitionType.None, LoadCompleteCallback = onLevelLoaded },
                new UnityLib.SceneConfig() { IsOverlay = true });
        };
        LevelEnvironmentSettingsScriptableObject environment = null;
        if(CanLoadLevel(mCurrentSection, mCurrentLevel) == true)
        {
            environment = mGameLevelsScriptableObject.Sections[mCurrentSection - 1].Levels[0].LevelSettings;
        } else
        {
            environment = mGameLevelsScriptableObject.Sections[0].Levels[0].LevelSettings;
        }
        if (environment == null)
        {
            Debug.LogError("Environment settings is not set, cannot load level");
        }
        string currentScene = environment.BackgroundSceneName;
        //load the current level
        Managers.Scene.LoadScene(currentScene,
            new SS.SceneLoadConfig()
            {
                TransitionType = SS.SceneTransitionType.LoadedScene,
                LoadCompleteCallback = LoadLevel
            },
            null);
        mLoadedALevel = true;
    }

    public void LoadCurrentCampaignSection()
    {
        // The campaign scene name comes from the LevelSettings of the current section's first
        // level.
        if (mCurrentSection - 1 >= mGameLevelsScriptableObject.Sections.Count)
        {
            Debug.LogError("Could not load Campaign Section Screen");
            return;
        }

        string campaignSceneName = mGameLevelsScriptableObject.Sections[mCurrentSection - 1].Levels[0].LevelSettings.CampaignSceneName;
        Managers.Scene.LoadScene(campaignSceneName,
                new SS.SceneLoadConfig() { TransitionType = SS.SceneTransitionType.LoadedScene },
                null);
    }

    /// <summary>
    /// Example: with mCurrentUnlockedSection 2 and the second section's unlockedLevel 3, levels 1
    /// to 3 of section 2 return true, level 4 returns false, and any level of section 3 returns
    /// false.
    /// </summary>
    public bool IsLevelUnlocked(int sectionNum, int levelNum)
    {
        if(sectionNum > mCurrentUnlockedSection)
        {
            return false;
        }        
        if (sectionNum > mGameLevelsScriptableObject.Sections.Count || sectionNum < 1)
        {
            return false;
        }
        if (mGameLevelsScriptableObject.Sections[sectionNum - 1].unlockedLevel >= levelNum)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares the active scene name with every level name in the catalog; mRealLevelName is not
    /// checked.
    /// </summary>
    public bool IsCurrentSceneALevel()
    {
        string currScene = Managers.Scene.CurrentSceneName;
        foreach (GameLevelsScriptableObject.Section section in mGameLevelsScriptableObject.Sections)
        {
            foreach (GameLevelsScriptableObject.Level level in section.Levels)
            {
                if(level.Name == currScene)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The loops don't break, so with duplicate names the last match wins; with no match the
    /// current position is left unchanged.
    /// </summary>
    public void SetSectionAndLevelNumberToCurrentScene()
    {
        string currScene = Managers.Scene.CurrentSceneName;
        int section = 1;
        foreach (GameLevelsScriptableObject.Section sectionData in mGameLevelsScriptableObject.Sections)
        {
            int level = 1;
            foreach (GameLevelsScriptableObject.Level levelData in sectionData.Levels)
            {

                if (levelData.Name == currScene)
                {
                    mCurrentSection = section;
                    mCurrentLevel = level;
                }
                level++;
                
            }
            section++;
        }
    }

    public string GetWorldAndLevelNumber()
    {
        // For example, section 2, level 5 gives "World 2 - 5".
        return "World " + mCurrentSection + " - " + mCurrentLevel;
    }

    public int GetLastPlayedLevelSectionNumber()
    {
        int section = 1;
        if (PlayerPrefs.HasKey(lastSectionPlayed))
        {
            section = PlayerPrefs.GetInt(lastSectionPlayed);
        }
        return section;
    }

    /// <summary>
    /// sectionNum only gates the lookup; the saved LastLevelPlayed is returned whichever section it
    /// was played in.
    /// </summary>
    public int GetLastPlayedLevelNumber(int sectionNum)
    {
        int level = 1;
       
        if (mGameLevelsScriptableObject.Sections.Count >= sectionNum && PlayerPrefs.HasKey(lastLevelPlayed))
        {
            level = PlayerPrefs.GetInt(lastLevelPlayed);
        }
        return level;
    }

    /// <summary>
    /// Writes the same values to memory and PlayerPrefs, so they persist across restarts.
    /// </summary>
    public void UnlockEverything()
    {
        PlayerPrefs.SetInt(savedSectionKey, 4);
        mCurrentUnlockedSection = 4;
        for (int i = 0; i < mGameLevelsScriptableObject.Sections.Count; i++)
        {
            mGameLevelsScriptableObject.Sections[i].unlockedLevel = 99;
            string playerPrefsSectionName = "World" + (i+1).ToString();
            PlayerPrefs.SetInt(playerPrefsSectionName, 99);
        }
    }

    //private function
    private string GetLevelString(int section, int level)
    {
        // Indexes directly, so numbers out of range throw. LoadLevelAndBackground validates
        // through GetCurrentEnvironmentSettings before scheduling this call.
        return mGameLevelsScriptableObject.Sections[section - 1].Levels[level - 1].Name;
    }

    //private function
    private bool CanLoadLevel(int section, int level)
    {
        // Passes when the section exists and has at least `level` levels. For example, section 3,
        // level 12 fails when section 3 has 10 levels.
        if (mGameLevelsScriptableObject.Sections.Count < section || mGameLevelsScriptableObject.Sections[section - 1].Levels.Count < level)
        {
            Debug.LogWarning("Could not find level of section: " + mCurrentSection + " - and level: " + mCurrentLevel);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns null for an invalid position instead of throwing; LoadLevelAndBackground relies on
    /// this.
    /// </summary>
    public LevelEnvironmentSettingsScriptableObject GetCurrentEnvironmentSettings()
    {
        int sectionNumber = CurrentSection - 1;
        int levelNumber = CurrentLevel - 1;

        LevelEnvironmentSettingsScriptableObject environmentSettings = null;
        if (CanLoadLevel(mCurrentSection, mCurrentLevel) == true)
        {
            environmentSettings = mGameLevelsScriptableObject.Sections[sectionNumber].Levels[levelNumber].LevelSettings;
        }

        return environmentSettings;
    }

    /// <summary>
    /// Swaps the block's mesh for the current level's prefab that matches its type; unrecognized
    /// types fall back to the walkable block.
    /// </summary>
    public void ReplaceBlockInCurrentLevel(LevelBlock lb)
    {
        int sectionNumber = CurrentSection - 1;
        int levelNumber = CurrentLevel - 1;

        LevelEnvironmentSettingsScriptableObject environmentSettings = mGameLevelsScriptableObject.Sections[sectionNumber].Levels[levelNumber].LevelSettings;

        if (lb == null)
        {
            Debug.Log("There is no valid level block");
            return;
        }
        if (lb.MyBlockType == LevelBlock.BlockType.NORMALBLOCK)
        {
            lb.ReplaceBlockMesh(environmentSettings.BlockPrefabs.walkableBlock);
        }
        else if (lb.MyBlockType == LevelBlock.BlockType.STARTBLOCK)
        {
            lb.ReplaceBlockMesh(environmentSettings.BlockPrefabs.startBlock);
        }
        else if (lb.MyBlockType == LevelBlock.BlockType.WINBLOCK)
        {
            // An end block may carry extra objects that must be re-linked to the new mesh; this is
            // skipped when no mesh was returned.
            GameObject newBlockMesh = lb.ReplaceBlockMesh(environmentSettings.BlockPrefabs.endBlock);
            if (newBlockMesh == null)
                return;
            //relink any extra bits of end block data
            WinBlock winBlock = lb as WinBlock;
            if (winBlock != null)
            {
                winBlock.RelinkExtraEndObjects(newBlockMesh);
            }
        }
        else if (lb.MyBlockType == LevelBlock.BlockType.ACTIVATEBLOCK_LOWER)
        {
             lb.ReplaceBlockMesh(environmentSettings.BlockPrefabs.lowerActivateBlock);
        }
        else if (lb.MyBlockType == LevelBlock.BlockType.ACTIVATEBLOCK_BATTERY)
        {
            lb.ReplaceBlockMesh(environmentSettings.BlockPrefabs.batteryActivateBlock);
        }
        else
        {
            lb.ReplaceBlockMesh(environmentSettings.BlockPrefabs.walkableBlock);
        }

    }


    /// <summary>
    /// Looks up the current position without CanLoadLevel, so the position must already be valid.
    /// </summary>
    public GameObject GetStartBeamInCurrentLevel()
    {
        LevelEnvironmentSettingsScriptableObject environmentSettings = mGameLevelsScriptableObject.Sections[CurrentSection - 1].Levels[CurrentLevel - 1].LevelSettings;

        return environmentSettings.StartBeamPrefab;
    }

    public void RegisterLevelLoadedListener(System.Action listener)
    {
        levelLoaded += listener;
    }

    public void UnregisterLevelLoadedListener(System.Action listener)
    {
        levelLoaded -= listener;
    }

    protected event System.Action levelLoaded;

    /// <summary>
    /// Returns early when nothing is subscribed; otherwise it invokes every listener registered
    /// through RegisterLevelLoadedListener.
    /// </summary>
    protected void DispatchLevelLoaded()
    {
        if (levelLoaded == null)
        {
            return;
        }
        levelLoaded();
    }
    
    //instance variable
    [SerializeField]
    private GameLevelsScriptableObject mGameLevelsScriptableObject;
    [SerializeField]
    private int mCurrentSection = 1;
    [SerializeField]
    private int mCurrentLevel = 1;
    /// <summary>
    /// Raised by UnlockLevel and UnlockEverything, and restored from "SavedSection" in Awake.
    /// </summary>
    private int mCurrentUnlockedSection = 2;
    private bool mLoadedALevel = false;
    private const string levelPrefix = "Level_";
    /// <summary>
    /// The overlay scene that LoadLevelBG loads.
    /// </summary>
    public string mRealLevelName = string.Empty;
    private const string savedSectionKey = "SavedSection";
    private const string lastLevelPlayed = "LastLevelPlayed";
    private const string lastSectionPlayed = "LastSectionPlayed";
    public int CurrentSection
    {
        get
        {
            return mCurrentSection;
        }
    }

    /// <summary>
    /// Changes only the section; the level and unlock state are left as they are.
    /// </summary>
    public void SetCurrentSection(int section)
    {
        mCurrentSection = section;
    }
    public int CurrentLevel
    {
        get
        {
            return mCurrentLevel;
        }
    }
    /// <summary>
    /// Falls back to 1 when the current section is beyond the catalog.
    /// </summary>
    public int CurrentUnlockedLevel
    {
        get
        {
            if (mGameLevelsScriptableObject.Sections.Count >= mCurrentSection)
            {
                return mGameLevelsScriptableObject.Sections[mCurrentSection - 1].unlockedLevel;
            }
            else
            {
                return 1;
            
            }
        }
    }
    public int UnlockedLevel(int section)
    {
        if (mGameLevelsScriptableObject.Sections.Count >= section)
        {
            return mGameLevelsScriptableObject.Sections[section- 1].unlockedLevel;
        }
        else
        {
            return 1;

        }
    }
    public int CurrentUnlockedSection
    {
        get
        {
            return mCurrentUnlockedSection;
        }
    }
    /// <summary>
    /// Set once a background load has been requested; nothing here resets it.
    /// </summary>
    public bool LoadedALevel
    {
        get
        {
            return mLoadedALevel;
        }
    }
}
