/*
 * Runs a level's tutorial: a chain of step tutorials shown one at a time, plus separate win and
 * lose condition tutorials. If no steps are assigned in the inspector or through
 * SetupFreshTutorials, Start loads the text asset Tutorials/Tutorial{section}_{level} from
 * Resources. It then scans that asset's JSON by hand into TutorialType components on prefab
 * instances. Each step's finish listener calls GoToNextTutorialMessage, which advances the index,
 * updates the shared text box and arrows, and hides them after the last step. The game master's
 * win signal starts the win chain, while a finished lose condition cancels everything and restarts
 * from the first step.
 */
using UnityEngine;
using ExtensionMethods;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.Globalization;
using UnityLib;

public class TutorialManager : MonoBehaviour {
    public TutorialType CurrentTutorial { get { return mCurrentTutorial; } }

    [SerializeField]
    CompubotGameMaster mCompubotGameMaster;
    [SerializeField]
    GameObject mTutorialObjectPrefab;
    /// <summary>
    /// Receives the asset found by LoadLevelTutorialString; ParseJsonFiles picks entries from it by
    /// asset name.
    /// </summary>
    [SerializeField]
    List<TextAsset> tutorialStringList;
    /// <summary>
    /// Step tutorials in display order; the JSON "steps" array is appended in file order.
    /// </summary>
    [SerializeField]
    List<TutorialType> mTutorialList;
    [SerializeField]
    TutorialType mCurrentTutorial;
    /// <summary>
    /// Index into mTutorialList of the step on screen; StartTutorial resets it to 0.
    /// </summary>
    int mCurrentTutorialNumber;

    [SerializeField]
    List<TutorialType> mWinConditionsList;
    /// <summary>
    /// Incremented by OnWinConditionFinish; AreWinConditionsComplete compares it with the win list
    /// size.
    /// </summary>
    int mNumFinishedWinConditions;
    /// <summary>
    /// Index into mWinConditionsList, advanced by GoToNextWinTutorialMessage.
    /// </summary>
    int mCurrentWinTutorialNumber;

    [SerializeField]
    List<TutorialType> mLoseConditionsList;

    [SerializeField]
    Image mArrow;
    [SerializeField]
    Text mTextField;
    [SerializeField]
    Image mTextBG;
    Vector2 m_Position = Vector2.zero;
    string mCurrentText = String.Empty;

    float mCurrentTime;
    
    /// <summary>
    /// While true, step finish callbacks do nothing. It is set at the end of the chain or by
    /// EndTutorialEarly, and cleared by StartTutorial.
    /// </summary>
    bool mTutorialComplete;

    void Start() {
        if (mCompubotGameMaster == null) {
            mCompubotGameMaster = FindObjectOfType<CompubotGameMaster>();
        }
        if (mCompubotGameMaster == null) {
            Debug.LogError("Could not find game master");
        }

        // The JSON path runs only for an empty list. An assigned list is treated as scene
        // tutorials that need their finish listener and InSceneSetup instead.
        if (mTutorialList.Count == 0) {

            if (LoadLevelTutorialString(GetTutorialName())) {
                ParseJsonFiles(GetTutorialName(), Managers.LevelManager.CurrentSection, Managers.LevelManager.CurrentLevel);
            }
            else {
                // No tutorial asset exists for this level, so the arrow, text background and text
                // are hidden.
                mArrow.gameObject.SetActive(false);
                mTextBG.gameObject.SetActive(false);
                mTextField.gameObject.SetActive(false);
            }
        }
        else {
            foreach (TutorialType tutorial in mTutorialList) {
                tutorial.RegisterFinishTutorialListener(GoToNextTutorialMessage);
                tutorial.InSceneSetup();
            }
        }

        // (-1000, -1000) is used throughout this class as the off-screen parking spot.
        mArrow.rectTransform.position = new Vector2(-1000, -1000);

        StartTutorial();

        mTutorialComplete = false;

        // Runs after parsing, so parsed win conditions get GoToNextWinTutorialMessage in addition
        // to the OnWinConditionFinish added while parsing.
        SetupWinConditions();
    }

    void OnDestroy() {
        foreach (TutorialType tutorial in mTutorialList) {
            tutorial.UnregisterFinishTutorialListener(GoToNextTutorialMessage);
        }

        UnSetupWinConditions();
    }

    /// <summary>
    /// The passed list object becomes the field. It must be called before Start so Start sees a
    /// non-empty list and skips JSON loading.
    /// </summary>
    public void SetupFreshTutorials(List<TutorialType> tutorialList) {
        mTutorialList.Clear();
        mTutorialList = tutorialList;
    }

    /// <summary>
    /// Loads Resources/Tutorials/{path} and keeps it only if it is a TextAsset, returning whether
    /// one was found.
    /// </summary>
    bool LoadLevelTutorialString(string path) {
        string levelPath = "Tutorials/" + path;
        TextAsset textAssetToAdd = Resources.Load(levelPath) as TextAsset;
        if (textAssetToAdd != null) {
            tutorialStringList.Add(textAssetToAdd);
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Processes every asset in tutorialStringList whose name equals tutorialName. Each step or
    /// condition gets its own prefab instance under this transform.
    /// </summary>
    void ParseJsonFiles(string tutorialName, int section, int levelNum) {
        if (tutorialStringList.Count == 0) {
            Debug.Log("There are no tutorials in the string list. Canceling parsing");
            return;
        }

        foreach (TextAsset tutorialText in tutorialStringList) {
            if (tutorialText.name == tutorialName) {
                var json = JSON.Parse(tutorialText.text);                

                //STEPS
                for (int i = 0; i < json["steps"].Count; i++) {
                    // Quote characters are removed from the serialized value so it can be compared
                    // with the enum names.
                    string type = json["steps"][i]["trigger"]["type"].ToString();
                    type = type.Replace("\"", string.Empty);

                    TutorialType currentTutorial = null;

                    // The instance is created before the type is known; an unrecognised type
                    // destroys it and skips the entry.
                    GameObject tutorialGameObject = SceneUtil.InstantiatePrefabAtTransform(mTutorialObjectPrefab, transform, false);

                    // Only the time, commands and run-button types are handled as steps; any other
                    // type is logged and skipped.
                    if (type == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_TIME.ToString()) {
                        string t = json["steps"][i]["trigger"]["time"].ToString();
                        currentTutorial = SetupTutorialTriggerTime(tutorialGameObject, t);
                    }
                    else if (type == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_COMMANDS.ToString()) {
                        string commandList = json["steps"][i]["trigger"]["commandList"].ToString();
                        currentTutorial = SetupTutorialTriggerCommands(tutorialGameObject, commandList);
                    }
                    else if (type == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_RUN_BUTTON.ToString()) {
                        TutorialTriggerRun runTutorial = tutorialGameObject.AddComponent<TutorialTriggerRun>();
                        currentTutorial = runTutorial;
                        runTutorial.Initialize(mCompubotGameMaster);
                    }

                    if (currentTutorial == null) {
                        Debug.LogError("Could not find Tutorial of Type: " + type);
                        Destroy(tutorialGameObject);
                        continue;
                    }

                    // The finish listener is registered before the section parse, so a step is
                    // chained even though ParseJsonClassSection's result is ignored.
                    mTutorialList.Add(currentTutorial);
                    currentTutorial.RegisterFinishTutorialListener(GoToNextTutorialMessage);

                    ParseJsonClassSection(json["steps"][i], tutorialGameObject, currentTutorial);
                }

                //CONDITIONS
                for (int i = 0; i < json["conditions"].Count; i++) {
                    string type = json["conditions"][i]["trigger"]["type"].ToString();
                    type = type.Replace("\"", string.Empty);

                    TutorialType conditionTutorial = null;

                    GameObject tutorialGameObject = SceneUtil.InstantiatePrefabAtTransform(mTutorialObjectPrefab, transform, false);
                    if (type == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_WIN.ToString()) {
                        string winTime = json["conditions"][i]["trigger"]["time"].ToString();
                        conditionTutorial = SetupTutorialTriggerWin(tutorialGameObject, winTime);
                        mWinConditionsList.Add(conditionTutorial);
                        conditionTutorial.RegisterFinishTutorialListener(OnWinConditionFinish);
                    }
                    else if (type == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_LOSE.ToString()) {
                        string loseTime = json["conditions"][i]["trigger"]["time"].ToString();
                        conditionTutorial = SetupTutorialTriggerLose(tutorialGameObject, loseTime);
                        mLoseConditionsList.Add(conditionTutorial);
                        conditionTutorial.RegisterFinishTutorialListener(OnLoseConditionFinish);
                    }

                    if (conditionTutorial == null) {
                        Debug.LogError("Could not find Tutorial of Type: " + type);
                        Destroy(tutorialGameObject);
                        continue;
                    }

                    conditionTutorial.RegisterStartTutorialListener(OnTutorialBegin);

                    ParseJsonClassSection(json["conditions"][i], tutorialGameObject, conditionTutorial);
                }
            }
        }
    }

    /// <summary>
    /// Reads displays, textPosition, text, audio and the highligth key by scanning the serialized
    /// strings rather than walking the nodes. It returns false only when currentTutorial is null.
    /// </summary>
    bool ParseJsonClassSection(JSONNode jsonNode, GameObject tutorialGameObject, TutorialType currentTutorial) {

        String type = jsonNode["trigger"]["type"].ToString();
        type = type.Replace("\"", string.Empty);
        if (currentTutorial == null) {
            Debug.LogError("Could not find Tutorial of Type: " + type);
            return false;
        }

        Debug.Log(jsonNode["displays"].ToString());

        //DISPLAY
        string display = jsonNode["displays"].ToString();
        // Each "{" block yields one arrow. x runs from the first digit after the first 'x' to one
        // character before the first comma. For example, in {"x":"100", "y":"200"} x gives 100 and
        // y, ending one character before the '}', gives 200.
        while (display.Contains("{")) {
            if (display.IndexOf("x") != -1) {
                float xVal = 0;
                int xIndx = display.IndexOf("x");
                String restX = display.Substring(xIndx + 1, display.Length - xIndx - 1);
                int firstIndexOfNumber = GetFirstIndexOfNumber(restX);
                int xIndxEnd = firstIndexOfNumber + xIndx + 1;
                int xValEnd = display.IndexOf(",") - 1;
                String xPos = display.Substring(xIndxEnd, xValEnd - xIndxEnd);

                float yVal = 0;
                int yIndx = display.IndexOf("y");
                String restY = display.Substring(yIndx + 1, display.Length - yIndx - 1);
                int yIndxStart = GetFirstIndexOfNumber(restY);
                int yIndxEnd = yIndxStart + yIndx + 1;
                int yValEnd = 0;
                String yPos = "";

                string arrowDirection = string.Empty;
                int arrowDirectionStartIndex = 0;
                // With a flag, y ends one character before the first comma after the x value. The
                // direction runs from two characters after the last ':' to one before the last '}'
                // in the remaining string. That strips the quotes, so :"TOP"} gives TOP.
                if (display.Contains("Flag")) {
                    string restDisplay = display.Substring(xValEnd + 2, display.Length - xValEnd - 2);
                    yValEnd = restDisplay.IndexOf(",") - 1 + xValEnd + 2;
                    if (yValEnd == -1) {
                        Debug.Log("YAY: " + restDisplay);
                    }

                    arrowDirectionStartIndex = display.LastIndexOf(":") + 2;
                    int arrowDirectionEndIndex = display.LastIndexOf("}") - 1;
                    arrowDirection = display.Substring(arrowDirectionStartIndex, arrowDirectionEndIndex - arrowDirectionStartIndex);
                }
                else {
                    yValEnd = display.IndexOf("}") - 1;
                }
                yPos = display.Substring(yIndxEnd, yValEnd - yIndxEnd);

                xVal = float.Parse(xPos, CultureInfo.InvariantCulture);
                yVal = float.Parse(yPos, CultureInfo.InvariantCulture);

                currentTutorial.CreateArrow(new Vector2(xVal, yVal), arrowDirection, mArrow.gameObject, transform);

                // Cuts the string from the end of y and moves to the next "{". Without one,
                // display becomes empty and the loop stops.
                display = display.Substring(yValEnd, display.Length - yValEnd);

                //lets see if there is another, set the loop up if there is
                int nextDisplayCommandIndex = display.IndexOf("{");
                if (nextDisplayCommandIndex != -1) {
                    display = display.Substring(nextDisplayCommandIndex, display.Length - nextDisplayCommandIndex);
                }
                else {
                    display = string.Empty;
                }
            }
            else {
                break;
            }
        }


        //TEXT POSITION
        string positionString = jsonNode["textPosition"].ToString();
        // Uses the same x and y scan as a display without a flag. Without an 'x', SetTextPosition
        // is not called.
        if (positionString.IndexOf("x") != -1) {
            float xVal = 0;
            int xIndx = positionString.IndexOf("x");
            String restX = positionString.Substring(xIndx + 1, positionString.Length - xIndx - 1);
            int firstIndexOfNumber = GetFirstIndexOfNumber(restX);
            int xIndxEnd = firstIndexOfNumber + xIndx + 1;
            int xValEnd = positionString.IndexOf(",") - 1;
            String xPos = positionString.Substring(xIndxEnd, xValEnd - xIndxEnd);

            float yVal = 0;
            int yIndx = positionString.IndexOf("y");
            String restY = positionString.Substring(yIndx + 1, positionString.Length - yIndx - 1);
            int yIndxStart = GetFirstIndexOfNumber(restY);
            int yIndxEnd = yIndxStart + yIndx + 1;
            int yValEnd = positionString.IndexOf("}") - 1;
            String yPos = positionString.Substring(yIndxEnd, yValEnd - yIndxEnd);

            xVal = float.Parse(xPos, CultureInfo.InvariantCulture);
            yVal = float.Parse(yPos, CultureInfo.InvariantCulture);

            currentTutorial.SetTextPosition(new Vector2(xVal, yVal));
        }

        //TEXT
        string textValue = jsonNode["text"].ToString();

        // For an array, SetText is called once per quoted element in order, and each call
        // overwrites the text field. The cut past startIndx + endIndex + 2 skips the closing
        // quote. Literal \n sequences become real newlines in both branches.
        if (textValue.Contains("[")) {
            textValue = textValue.Replace("\\n", "\n");
            while (textValue.IndexOf("\"") != -1) {
                int startIndx = textValue.IndexOf("\"");

                String restTxtVal = textValue.Substring(startIndx + 1, textValue.Length - startIndx - 1);
                int endIndex = restTxtVal.IndexOf("\"");
                if (endIndex == -1)
                    break;

                String txtVal = textValue.Substring(startIndx + 1, endIndex);
                Debug.Log(txtVal);
                txtVal = txtVal.Replace("\\n", "\n");
                currentTutorial.SetText(txtVal);
                mTextField.text = txtVal;

                textValue = textValue.Substring(startIndx + endIndex + 2, textValue.Length - (startIndx + endIndex + 2));
            }
        }
        else {
            textValue = textValue.Replace("\\n", "\n");
            textValue = textValue.Replace("\"", string.Empty);
            currentTutorial.SetText(textValue);
            mTextField.text = textValue;
        }

        //AUDIO
        if (jsonNode["audio"] != null) {            
            string audioName = jsonNode["audio"].ToString();

            if (!string.IsNullOrEmpty(audioName)) {
                if (audioName.Contains("[")) {
                    while (audioName.IndexOf("\"") != -1) {
                        int startIndx = audioName.IndexOf("\"");

                        String restAudioName = audioName.Substring(startIndx + 1, audioName.Length - startIndx - 1);
                        int endIndex = restAudioName.IndexOf("\"");
                        if (endIndex == -1)
                            break;

                        String audioVal = audioName.Substring(startIndx + 1, endIndex);
                        Debug.Log(audioVal);

                        Debug.Log("AudioName: " + audioVal);
                        string soundFolder = "Tutorials/Audio/" + Managers.LevelManager.CurrentSection + "_" + Managers.LevelManager.CurrentLevel;

                        currentTutorial.LoadAudioClip(soundFolder + "/" + audioVal);
                        tutorialGameObject.name = audioVal;

                        audioName = audioName.Substring(startIndx + endIndex + 2, audioName.Length - (startIndx + endIndex + 2));
                    }
                }
                else {
                    audioName = audioName.Replace("\"", string.Empty);

                    Debug.Log("AudioName: " + audioName);
                    string soundFolder = "Tutorials/Audio/" + Managers.LevelManager.CurrentSection + "_" + Managers.LevelManager.CurrentLevel;

                    
                    currentTutorial.LoadAudioClip(soundFolder + "/" + audioName);
                    tutorialGameObject.name = audioName;
                }
            }
        }        

        //highlight
        if (jsonNode["highligth"] != null) {
            string highlightedCommands = jsonNode["highligth"].ToString();
            if (!string.IsNullOrEmpty(highlightedCommands)) {
                highlightedCommands = highlightedCommands.Replace("\"", string.Empty);
                currentTutorial.SetHighlightCommand(highlightedCommands);
            }
        }

        return true;
    }

    /// <summary>
    /// Uses the invariant culture, so "2.5" parses to 2.5 in any locale. Text that is not a number
    /// throws.
    /// </summary>
    TutorialType SetupTutorialTriggerTime(GameObject gameObj, string timeString) {
        TutorialTriggerTime triggerTimer = gameObj.AddComponent<TutorialTriggerTime>();
        float time = 0.0f;

        timeString = timeString.Replace("\"", string.Empty);
        time = float.Parse(timeString, CultureInfo.InvariantCulture);
        triggerTimer.Initialize(time);
        return triggerTimer;
    }

    /// <summary>
    /// Splits a serialized string array by counting commas. The first name starts at index 3, and
    /// each later one starts at index 1 after the cut. For example, [ "a", "b" ] gives "a" from
    /// indices 3 to 3, leaves "b" ], and the final ']' pass takes "b".
    /// </summary>
    TutorialType SetupTutorialTriggerCommands(GameObject gameObj, string commandString) {
        TutorialTriggerCommands triggerCommand = gameObj.AddComponent<TutorialTriggerCommands>();

        List<string> commandList;

        int commaCount = 0;
        int passedCommaCount = 0;
        char character;

        for (int i = 0; i < commandString.Length; ++i) {
            character = commandString[i];
            if (character == ',')
                commaCount++;
        }

        commandList = new List<string>();

        string command;
        string rest;

        command = commandString;
        int startIndxCmd = 3;

        int indx = command.IndexOf(",");

        rest = commandString;
        while (passedCommaCount < commaCount) {
            indx = rest.IndexOf(",");
            command = rest.Substring(startIndxCmd, indx - startIndxCmd - 1);
            commandList.Add(command);

            int restLen = rest.Length - indx;
            rest = rest.Substring(indx + 2, restLen - 2);
            passedCommaCount++;
            startIndxCmd = 1;
        }
        indx = rest.IndexOf("]");
        command = rest.Substring(startIndxCmd, indx - startIndxCmd - 2);
        commandList.Add(command);

        triggerCommand.Initialize(commandList);

        return triggerCommand;
    }

    /// <summary>
    /// Same time parsing as the time trigger, but it builds a win condition component.
    /// </summary>
    TutorialType SetupTutorialTriggerWin(GameObject gameObj, string timeString) {
        TutorialTriggerWin triggerWin = gameObj.AddComponent<TutorialTriggerWin>();

        float time = 0.0f;

        timeString = timeString.Replace("\"", string.Empty);
        time = float.Parse(timeString, CultureInfo.InvariantCulture);

        triggerWin.Initialize(time);

        return triggerWin;
    }

    /// <summary>
    /// Same time parsing as the time trigger, but it builds a lose condition component.
    /// </summary>
    TutorialType SetupTutorialTriggerLose(GameObject gameObj, string timeString) {
        TutorialTriggerLose triggerLose = gameObj.AddComponent<TutorialTriggerLose>();

        float time = 0.0f;

        timeString = timeString.Replace("\"", string.Empty);
        time = float.Parse(timeString, CultureInfo.InvariantCulture);

        triggerLose.Initialize(time);

        return triggerLose;
    }

    /// <summary>
    /// Hooks the game master's win signal to StartWinTutorial. Without a game master, the win chain
    /// only runs through its own finish listeners.
    /// </summary>
    void SetupWinConditions() {
        if (mCompubotGameMaster != null) {
            mCompubotGameMaster.RegisterWinConditionListener(StartWinTutorial);
        }

        foreach (TutorialType tutorial in mWinConditionsList) {
            tutorial.RegisterFinishTutorialListener(GoToNextWinTutorialMessage);
        }
    }

    void UnSetupWinConditions() {
        foreach (TutorialType tutorial in mWinConditionsList) {
            tutorial.UnregisterFinishTutorialListener(GoToNextWinTutorialMessage);
        }
    }

    /// <summary>
    /// With an empty list it only warns, leaving mCurrentTutorial unchanged. Otherwise it begins
    /// step 0 and positions its text and arrows.
    /// </summary>
    void StartTutorial() {

        mTutorialComplete = false;

        mCurrentTutorialNumber = 0;
        if (mTutorialList.Count <= 0) {
            Debug.LogWarning("There are no tutorials in this level");
            return;
        }
        mCurrentTutorial = mTutorialList[0];
        mCurrentTutorial.BeginTutorial();
        mTextField.text = mCurrentTutorial.Text;
        ChangePositionOfCurrentTutorial();
        ChangePositionOfArrow();
    }

    /// <summary>
    /// Mirrors StartTutorial for the win list, but does not touch mTutorialComplete.
    /// </summary>
    void StartWinTutorial() {
        mCurrentWinTutorialNumber = 0;
        if (mWinConditionsList.Count <= 0) {
            Debug.LogWarning("There are no tutorials in this level");
            return;
        }
        mCurrentTutorial = mWinConditionsList[0];
        mCurrentTutorial.BeginTutorial();
        mTextField.text = mCurrentTutorial.Text;
        ChangePositionOfCurrentTutorial();
        ChangePositionOfArrow();
    }

    /// <summary>
    /// Cancels whatever tutorial is current, then hides the UI and blocks further step advances.
    /// </summary>
    public void EndTutorialEarly() {
        if (mCurrentTutorial != null) {
            mCurrentTutorial.CancelTutorial();
        }

        EndOfTutorialForLevel();
    }

    void EndOfTutorialForLevel() {
        mTutorialComplete = true;
        mArrow.rectTransform.position = new Vector2(-1000, -1000);
        mTextBG.rectTransform.position = new Vector2(-1000, -1000);
    }

    /// <summary>
    /// Also returns true when there are no win conditions, since both counts are then 0.
    /// </summary>
    public bool AreWinConditionsComplete() {
        if (mWinConditionsList.Count == mNumFinishedWinConditions)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Uses the pause state returned by the tutorial: when paused, the text background and arrows
    /// are hidden.
    /// </summary>
    public void PauseTutorial() {
        if (mCurrentTutorial != null) {
            bool isPaused = mCurrentTutorial.PauseTutorial();
            mTextBG.gameObject.SetActive(!isPaused);
            mCurrentTutorial.ShowArrows(!isPaused);
        }
    }

    /// <summary>
    /// Needs mCurrentTutorial to be set. TOP_RIGHT_UPSIDE_DOWN forces both scales negative, and any
    /// other flag forces them positive, so an arrow object reused from an earlier step does not
    /// keep a flip.
    /// </summary>
    void ChangePositionOfArrow() {
        
        foreach (var tutorialArrow in mCurrentTutorial.mTutorialArrows) {
            tutorialArrow.mArrowObj.gameObject.SetActive(true);
            Vector2 newPos = tutorialArrow.GetAnchoredArrowPosition();

            tutorialArrow.mArrowObj.rectTransform.anchoredPosition = newPos;

            //for Mbert and the Flag, we need to flip it on the x axis
            if (tutorialArrow.mArrowPositionFlag == TutorialType.PositionFlags.TOP_RIGHT_UPSIDE_DOWN) {
                tutorialArrow.mArrowObj.transform.SetLocalScaleY(-Mathf.Abs(tutorialArrow.mArrowObj.transform.localScale.y));
                tutorialArrow.mArrowObj.transform.SetLocalScaleX(-Mathf.Abs(tutorialArrow.mArrowObj.transform.localScale.x));
            }
            else {
                tutorialArrow.mArrowObj.transform.SetLocalScaleY(Mathf.Abs(tutorialArrow.mArrowObj.transform.localScale.y));
                tutorialArrow.mArrowObj.transform.SetLocalScaleX(Mathf.Abs(tutorialArrow.mArrowObj.transform.localScale.x));
            }
        }
    }

    /// <summary>
    /// Positions are authored on a 1024x768 layout with y measured from the top, and (0,0) means
    /// unset, giving the default (512, 100). For example, on 1920x1080 the canvas width is 1365.33,
    /// x becomes 682.67 and y becomes 668. Subtracting half the canvas gives an offset of (0, 284)
    /// from the centre.
    /// </summary>
    void ChangePositionOfCurrentTutorial() {
        
        Vector2 pos = mCurrentTutorial.TextPosition;
        if (pos == Vector2.zero) {
            Debugger.Log("No Position defined, using default");
            pos = new Vector2(512, 100);
        }

        float newCanvasWidth = 768 * ((float)Screen.width / Screen.height);
        pos.x = pos.x * (newCanvasWidth / 1024);
        pos.y = 768 - pos.y;

        mTextBG.rectTransform.anchoredPosition = pos - new Vector2(newCanvasWidth / 2, 768 / 2);
    }

    /// <summary>
    /// For example, section 2 and level 5 give Tutorial2_5, which is both the resource name and the
    /// asset name matched in ParseJsonFiles.
    /// </summary>
    private string GetTutorialName() {
        string tutorialName = "Tutorial";
        LevelManager levelManager = Managers.LevelManager;
        int section = levelManager.CurrentSection;
        int level = levelManager.CurrentLevel;
        tutorialName = tutorialName + section.ToString() + "_" + level.ToString();

        return tutorialName;
    }

    /// <summary>
    /// Returns the index of the first ASCII digit, or -1 when there is none.
    /// </summary>
    private int GetFirstIndexOfNumber(string text) {
        string numberText = "0123456789";
        return text.IndexOfAny(numberText.ToCharArray());
    }

    /// <summary>
    /// Logs an error and returns false when no tutorial is current.
    /// </summary>
    public bool IsCurrentTutorialPaused() {
        if (mCurrentTutorial != null) {
            return mCurrentTutorial.IsPaused;
        }
        Debug.LogError("Cannot complete IsCurrentTutorialPaused as there is no current tutorial");
        return false;
    }
    #region Listeners

    /// <summary>
    /// The outgoing step is interrupted only if the incoming step has a clip to play. If the new
    /// step is a time trigger and the one after it is a commands or run-button trigger, that
    /// following step gets ActivateTutorialEarly.
    /// </summary>
    void GoToNextTutorialMessage() {
        if (mTutorialComplete)
            return;

        mCurrentTutorialNumber++;
        if (mCurrentTutorialNumber >= mTutorialList.Count) {
            Debug.Log("Finished Last Tutorial");
            EndOfTutorialForLevel();
            return;
        }

        if (mTutorialList[mCurrentTutorialNumber].AudioClipActionHolder != null && mTutorialList[mCurrentTutorialNumber].AudioClipActionHolder.ClipToPlay != null) {
            mCurrentTutorial.InterruptTutorial();
        }
        mCurrentTutorial = mTutorialList[mCurrentTutorialNumber];

        mCurrentTutorial.BeginTutorial();
        mTextField.text = mCurrentTutorial.Text;
        //change text position
        ChangePositionOfCurrentTutorial();
        //change arrow position
        ChangePositionOfArrow();

        int indx = mCurrentTutorialNumber + 1;
        if (indx < mTutorialList.Count) {
            if (mTutorialList[indx].mTutorialType == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_COMMANDS ||
                mTutorialList[indx].mTutorialType == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_RUN_BUTTON) {
                if (mTutorialList[mCurrentTutorialNumber].mTutorialType == TutorialType.TutorialTypes.TUTORIAL_TRIGGER_TIME) {
                    mTutorialList[indx].ActivateTutorialEarly();
                }
            }
        }
    }

    /// <summary>
    /// After the last win tutorial it parks the arrow and text background but leaves
    /// mTutorialComplete unchanged. It never activates steps early.
    /// </summary>
    void GoToNextWinTutorialMessage() {
        mCurrentWinTutorialNumber++;
        if (mCurrentWinTutorialNumber >= mWinConditionsList.Count) {
            Debug.Log("Finished Last Tutorial");
            mArrow.rectTransform.position = new Vector2(-1000, -1000);
            mTextBG.rectTransform.position = new Vector2(-1000, -1000);
            return;
        }

        if (mWinConditionsList[mCurrentWinTutorialNumber].AudioClipActionHolder != null && mWinConditionsList[mCurrentWinTutorialNumber].AudioClipActionHolder.ClipToPlay != null) {
            mCurrentTutorial.InterruptTutorial();
        }
        mCurrentTutorial = mWinConditionsList[mCurrentWinTutorialNumber];
        mCurrentTutorial.BeginTutorial();
        mTextField.text = mCurrentTutorial.Text;
        //change text position
        ChangePositionOfCurrentTutorial();
        //change arrow position
        ChangePositionOfArrow();
    }

    /// <summary>
    /// A starting condition interrupts the current tutorial and takes over the text and arrows.
    /// mCurrentTutorialNumber is left as it was, so the step index does not change.
    /// </summary>
    void OnTutorialBegin(TutorialType tutorial) {
        if (mCurrentTutorial != null) {
            mCurrentTutorial.InterruptTutorial();
        }

        mCurrentTutorial = tutorial;
        mTextField.text = mCurrentTutorial.Text;
        //change text position
        ChangePositionOfCurrentTutorial();
        //change arrow position
        ChangePositionOfArrow();
    }
    /// <summary>
    /// Counts a finished win condition and moves the text background off screen by its anchored
    /// position.
    /// </summary>
    void OnWinConditionFinish() {
        mNumFinishedWinConditions++;
        mTextBG.rectTransform.anchoredPosition = new Vector2(-1000, -1000);
    }

    void OnLoseConditionFinish() {
        mTextBG.rectTransform.anchoredPosition = new Vector2(-1000, -1000);
        StartCoroutine(OnLoseConditionFinishCoroutine());
    }

    /// <summary>
    /// Cancels the current tutorial and every step, then restarts from step 0 only after the end of
    /// the frame. StartTutorial also clears mTutorialComplete, so step advances work again.
    /// </summary>
    IEnumerator OnLoseConditionFinishCoroutine() {
        mTextBG.rectTransform.anchoredPosition = new Vector2(-1000, -1000);

        //clear tutorial right away
        if (mCurrentTutorial != null) {
            mCurrentTutorial.CancelTutorial();
        }

        foreach (var tutorial in mTutorialList) {
            tutorial.CancelTutorial();
        }

        yield return new WaitForEndOfFrame();

        StartTutorial();
    }

    #endregion
}
