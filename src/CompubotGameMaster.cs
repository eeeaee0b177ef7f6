/*
 * Runs one Compubot level. On Awake it becomes the static instance and locates the grid, settings
 * and tutorial objects. One frame after Start it hooks listeners onto every command queue, spawns
 * the players and pairs each one by index with a queue. The play/stop button toggles running all
 * queues together, and OnCommandFinishedCoroutine keeps them in lockstep: no queue takes its next
 * command until every registered queue has finished its current one. A win reported through
 * CheckWinCondition leads through EndGame to the victory sequence, while a player's death or all
 * queues running dry leads to the lose path; other objects follow these phases through the
 * Register/Dispatch event pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityLib;

/*! @brief The central game object in the level
 */
public class CompubotGameMaster : MonoBehaviour
{
    // ===================== Member Variables =====================
    #region Member Variables

    // --- Set in Inspector ---
    [SerializeField] private TutorialManager mTutorialManager;
    /// <summary>
    /// Filled in Awake by a scene search when left unset in the Inspector; the same holds for
    /// mLevelSettings and mTutorialManager.
    /// </summary>
    [SerializeField] private LevelGrid mLevelGrid;
    [SerializeField] private LevelSettings mLevelSettings;

    /// <summary>
    /// Entry i is paired with the i-th player passed to AddPlayer, so this list needs at least as
    /// many queues as players spawned.
    /// </summary>
    [SerializeField] private List<CommandQueue> mCommandQueueList;
    
    /// <summary>
    /// Counts queues that have run out of commands during one play; reset by PlayCommands and
    /// StopCommandsCoroutine and compared against mCommandQueueList.Count.
    /// </summary>
    private int mNumFinishedCommandQueues;

    [SerializeField]
    private ControlCommand mControlCommands;

    /// <summary>
    /// Filled only by AddPlayer; its order decides player names and which queue drives each player.
    /// </summary>
    private List<CompubotPlayer> mPlayerList = new List<CompubotPlayer>();
    
    // --- One or the other ---
    [SerializeField]
    private BaseActionHolder mFailureAction;

    /// <summary>
    /// Executed after the victory animation completes, while mVictoryAction runs at the end of
    /// EndGameCoroutine.
    /// </summary>
    [SerializeField]
    public BaseActionHolder mEndAction;
    [SerializeField]
    public BaseActionHolder mVictoryAction;

    // --- Used ---
    public static CompubotGameMaster instance = null;

    /// <summary>
    /// True from PlayCommands until commands are stopped; PressCommandButton uses it to decide
    /// between play and stop.
    /// </summary>
    private bool mIsPlayingCommands;
    /// <summary>
    /// Set while DestroyPlayerCoroutine runs; it blocks the play button, further DestroyPlayer
    /// calls, win checks and finished-queue handling.
    /// </summary>
    private bool mIsRestarting;
    /// <summary>
    /// mGameDelayed is true while DelayGameCoroutine counts down mGameDelayedTimer, which holds the
    /// remaining delay in scaled seconds.
    /// </summary>
    private bool mGameDelayed;
    private float mGameDelayedTimer;

    /// <summary>
    /// Filled by RegisterAllCommandQueues at game start; the turn synchronization counts finished
    /// queues against this list rather than mCommandQueueList.
    /// </summary>
    [SerializeField]
    public List<CommandQueue> mRegisteredCommandQueues = new List<CommandQueue>();
    /// <summary>
    /// Queues that have finished their current command this turn; cleared when a turn advances and
    /// when play starts.
    /// </summary>
    [SerializeField]
    private List<CommandQueue> mFinishedCommandQueues = new List<CommandQueue>();
    /// <summary>
    /// Reset to zero in StartGame and incremented each time OnCommandFinishedCoroutine advances a
    /// turn.
    /// </summary>
    private int mCurrentTurnCounter;

    /// <summary>
    /// Set once by EndGameCoroutine; after that EndGame and StopCommands return immediately, so the
    /// victory sequence cannot be repeated or reset.
    /// </summary>
    private bool mVictory;
    /// <summary>
    /// Makes the first-command analytics event fire only once per controller.
    /// </summary>
    private bool mCommandAddedForFirstTime;

    #endregion // Member Variables
    // ==================== Properties ====================
    #region Properties

    public LevelGrid LevelGrid
    {
        get
        {
            return mLevelGrid;
        }
    }

    public List<CommandQueue> CommandQueueList
    {
        get
        {
            return mCommandQueueList;
        }
    }

    public List<CompubotPlayer> PlayerList
    {
        get
        {
            return mPlayerList;
        }
    }

    public bool IsPlayingCommands
    {
        get { return mIsPlayingCommands; }
    }

    public bool IsRestarting
    {
        get { return mIsRestarting; }
    }

    public bool GameDelayed
    {
        get { return mGameDelayed; }
    }

    public bool Victory
    {
        get { return mVictory; }
    }

    #endregion // Properties
    // ==================== Functions ====================
    #region Functions

    private void VerifySerialization()
    {
    }

    void Update()
    {
        // Keyboard shortcuts: F freezes every player's queue, U unfreezes them, and E switches on
        // any image named EndScreen under the parent.
        if (Input.GetKeyDown(KeyCode.F))
        {
            foreach (var player in mPlayerList)
            {
                FreezePlayer(player, true);
            }
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            foreach (var player in mPlayerList)
            {
                FreezePlayer(player, false);
            }
        }


        if (Input.GetKeyDown(KeyCode.E))
        {
            // Passing true includes inactive children, which is what lets an EndScreen image that
            // is currently switched off be found and activated.
            Image[] tempSceneImages = transform.parent.GetComponentsInChildren<Image>(true);
            foreach (Image image in tempSceneImages)
            {
                if (image.name == "EndScreen")
                {
                    Debug.Log("WE LIVIN");
                    image.gameObject.SetActive(true);
                }
            }
        }
    }

    void Awake()
    {
        // A newer controller replaces an existing one by destroying the older one's whole game
        // object, so the most recently awakened controller stays as the instance.
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = this;

        VerifySerialization();

        if (mLevelGrid == null)
        {
            mLevelGrid = FindObjectOfType<LevelGrid>();
        }
        // The grid's disable callback stops play; the same handler is removed in OnDestroy.
        if (mLevelGrid != null)
        {
            mLevelGrid.RegisterOnDisableListener(OnGridDisable);
        }
        if (mLevelGrid == null)
        {
            Debugger.LogError("Level grid is not set");
        }

        if (mLevelSettings == null)
        {
            mLevelSettings = FindObjectOfType<LevelSettings>();
        }
        if (mLevelSettings == null)
        {
            Debugger.LogError("Could not find a level settings object");
        }

        if (mTutorialManager == null)
        {
            mTutorialManager = FindObjectOfType<TutorialManager>();
        }
        if (mTutorialManager == null)
        {
            Debugger.LogError("Tutorial Manager is not set");
        }
    }

    // Use this for initialization
    void Start()
    {
        // Game start is deferred by one frame through the coroutine, while command restrictions
        // are applied at once. Restrictions are therefore already in place before queues are
        // initialized and players spawned.
        StartCoroutine(DelayedStartGame());
        RestrictCommands();
    }

    private void OnDestroy()
    {
        // The static reference is cleared only if it still points here, so a replacement
        // controller set in its own Awake is left alone.
        if (instance == this)
            instance = null;

        // Removes exactly the three handlers DelayedStartGame added to each queue.
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.UnregisterCommandAddedListener(StartLevelOnFirstCommand);
            commandQueue.UnregisterLastCommandFinishedListener(OnFinishedCommandQueue);
            commandQueue.UnregisterCommandFinishedListener(OnCommandFinished);
        }
        if (mLevelGrid != null)
        {
            mLevelGrid.UnregisterOnDisableListener(OnGridDisable);
        }
    }

    /*! @brief Starts the game
     */
    private void StartGame()
    {
        // Queues are initialized before RegisterAllCommandQueues reads their RegisteredThisQueue
        // flag. Players are spawned before they are placed, so the placement covers every player
        // in mPlayerList.
        mCurrentTurnCounter = 0;
        InitializeCommandQueues();
        RegisterAllCommandQueues();
        mControlCommands.ShowStartSprite();

        SpawnPlayers();
        SetPlayersToStartPosition();
        mVictory = false;
    }

    private IEnumerator DelayedStartGame()
    {
        // Waiting until the end of the first frame lets other objects finish their own start-up
        // before listeners are hooked and players spawn.
        yield return new WaitForEndOfFrame();
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.RegisterCommandAddedListener(StartLevelOnFirstCommand);
            commandQueue.RegisterLastCommandFinishedListener(OnFinishedCommandQueue);
            commandQueue.RegisterCommandFinishedListener(OnCommandFinished);
        }
        StartGame();
    }

    /*! @brief Initializes the command queues
     */
    private void InitializeCommandQueues()
    {
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.Initialize();
        }
    }
    /*! @brief Spawns a player objects at the start block list
     */
    private void SpawnPlayers()
    { 
        // Player objects are to spawn in the order they are added to the mStartBlockList
        List<StartBlock> startBlockList = LevelGrid.GetOrderedStartBlockList();
        // Spawning follows the grid's ordered start block list, so block order decides which queue
        // index each spawned player ends up on.
        foreach (StartBlock startBlock in startBlockList)
        {
            startBlock.SpawnPlayer();
        }
        // Every player in the list gets the victory-finished callback that drives the teleport-out
        // step.
        foreach (CompubotPlayer player in mPlayerList)
        {
            player.PalAnimator.RegisterVictoryAnimationFinishedListener(PlayerVictoryAnimationCompletion);
        }
        startBlockList.Clear();
    }

    /*! @brief Resets players to their start positions in the level
     */ 
    private void SetPlayersToStartPosition()
    {
        foreach (CompubotPlayer player in mPlayerList)
        {
            // Players are placed using the grid's tile height.
            player.SetToStartPosition(LevelGrid.tileHeight);
        }
    }

    /*! @brief Resets players making them visible again
     */ 
    private void ResetPlayers()
    {
        foreach (CompubotPlayer player in mPlayerList)
        {
            // Reactivates players that were hidden, for example by the victory teleport or during
            // play.
            player.gameObject.SetActive(true);
        }
    }

    /*! @brief Adds a player to the player spawn manager
     */
    public void AddPlayer(CompubotPlayer playerObj, Vector3 startPos, Vector3 startRealWorldPos, Vector3 startOrientation)
    {
        // Names come from the count before adding, so the first player is "Player 0". After the
        // Add, Count - 1 is that player's own index, so player 0 goes to queue 0 and player 1 to
        // queue 1. A player beyond the number of queues throws ArgumentOutOfRangeException at the
        // indexer.
        playerObj.name = "Player " + mPlayerList.Count;
        playerObj.mSavedPosition = startPos;
        playerObj.mCurrentPosition = startPos;
        playerObj.mSavedRealWorldPosition = startRealWorldPos;
        playerObj.mSavedOrientation = startOrientation;
        mPlayerList.Add(playerObj);
        mCommandQueueList[mPlayerList.Count-1].SetTarget(playerObj);
        // All players, not only the new one, are put back at their start positions.
        SetPlayersToStartPosition();
    }

    private void RestrictCommands()
    {
        // Each restriction flag that is set in the level settings removes that command from every
        // queue's available commands; unset flags leave the command in place.
        if (mLevelSettings.GetRestrictedCommands.mForwardCommand)
        {
            foreach (CommandQueue commandQueue in mCommandQueueList)
            {
                commandQueue.RemoveRegisteredCommand(Commands.Names.MOVE_FORWARD);
            }
        }

        if (mLevelSettings.GetRestrictedCommands.mLeftCommand)
        {
            foreach (CommandQueue commandQueue in mCommandQueueList)
            {
                commandQueue.RemoveRegisteredCommand(Commands.Names.TURN_LEFT);
            }
        }

        if (mLevelSettings.GetRestrictedCommands.mRightCommand)
        {
            foreach (CommandQueue commandQueue in mCommandQueueList)
            {
                commandQueue.RemoveRegisteredCommand(Commands.Names.TURN_RIGHT);
            }
        }

        if (mLevelSettings.GetRestrictedCommands.mActivateCommand)
        {
            foreach (CommandQueue commandQueue in mCommandQueueList)
            {
                commandQueue.RemoveRegisteredCommand(Commands.Names.ACTIVATE);
            }
        }

        if (mLevelSettings.GetRestrictedCommands.mJumpCommand)
        {
            foreach (CommandQueue commandQueue in mCommandQueueList)
            {
                commandQueue.RemoveRegisteredCommand(Commands.Names.JUMP);
            }
        }

        if (mLevelSettings.GetRestrictedCommands.mFunctionCommand)
        {
            foreach (CommandQueue commandQueue in mCommandQueueList)
            {
                commandQueue.RemoveRegisteredCommand(Commands.Names.FUNCTION);
            }
        }
    }

    /*! @brief Grabs all command queues with an active robot and adds it to the list mRegisteredCommandQueues
     */
    private void RegisterAllCommandQueues()
    {
        // This scene-wide search picks up every active CommandQueue, not only those in
        // mCommandQueueList, and keeps the ones flagged as registered. Entries are appended
        // without clearing the list first.
        CommandQueue[] commandQueueList = FindObjectsOfType<CommandQueue>();
        foreach (CommandQueue commandQueue in commandQueueList)
        {
            if (commandQueue.RegisteredThisQueue)
            {
                mRegisteredCommandQueues.Add(commandQueue);
            }
        }
    }

    /*! @brief Destroys the player
     */ 
    public void DestroyPlayer(float timeToWait)
    {
        // Checking the restart flag means several deaths in one run start only one teardown
        // coroutine.
        if (mIsRestarting)
        {
            return;
        }
        StartCoroutine( DestroyPlayerCoroutine(timeToWait) );
    }

    /*! @brief Destroys the player after a certain amount of time, stopping all command queues, then stops the command queue for good
     */
    private IEnumerator DestroyPlayerCoroutine(float timeToWait)
    {
        // The flag is raised and all queues are halted before the first wait, so nothing advances
        // while the death plays out.
        mIsRestarting = true;
        foreach (CommandQueue cq in mCommandQueueList)
        {
           cq.CommandsHalted = true;
        }
        // The fixed two-second pause is divided by the time ratio, so at ratio 2 it lasts 1 real
        // second. The caller's extra timeToWait is then handled by TimeManager.
        yield return new WaitForSeconds(2.0f / Managers.TimeManager.GetTimeRatio());

        yield return Managers.TimeManager.WaitForTime(timeToWait);
        // The flag is cleared before stopping, so once the lose event fires the play button
        // accepts input again.
        mIsRestarting = false;
        StopCommands();

        DispatchLoseCondition();
    }

    /*! @brief Freezes/Unfreezes a player
     */
    public void FreezePlayer(CompubotPlayer targetPlayer, bool freeze)
    {
        // Freezes or unfreezes every queue targeting that player, if more than one does.
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            if (commandQueue.TargetPlayer == targetPlayer)
            {
                commandQueue.FreezeCommands(freeze);
            }
        }
    }

    /*! @brief Ends the game
     */
    private void EndGame()
    {
        // Once victory is recorded, any later win checks return here.
        if (mVictory)
            return;

        // A level below the section's unlocked level counts as a replay. For example, with level 5
        // unlocked, finishing level 3 sends the ReCompleted event, while finishing level 5 sends
        // FirstComplete.
        if(Managers.LevelManager.CurrentLevel < Managers.LevelManager.UnlockedLevel(Managers.LevelManager.CurrentSection) )
        {
            Debug.Log("Sending EventInfo: ReCompleted_On_World_" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel);
            SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "ReCompleted_On_World_" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel, string.Empty, -1, false);

        }
        else
        {
            Debug.Log("Sending Event Info: FirstComplete_On_World_" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel);
            SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "FirstComplete_On_World_" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel, string.Empty, -1, false);

        }

        Debug.Log("Time_Ratio_At_EndLevel_" + Managers.TimeManager.GetTimeRatio().ToString());
        SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Time_Ratio_At_EndLevel_" + Managers.TimeManager.GetTimeRatio().ToString(), string.Empty, -1, false);


        // Camera control is turned off before the victory sequence starts, if a CameraController
        // exists.
        CameraController cameraController = FindObjectOfType<CameraController>();
        if (cameraController != null)
        {
            cameraController.DisableCameraController();
        }

        StartCoroutine(EndGameCoroutine());
    }

    /*! @brief This is when the player won
     */ 
    private IEnumerator EndGameCoroutine()
    {
        // Second guard inside the coroutine, so a run started before mVictory was set cannot
        // replay the sequence.
        if (mVictory)
        {
            yield break;
        }
        Debugger.Log("We win!");
     
        mVictory = true;

        // The tutorial is ended here once, and possibly again below after its win conditions
        // report complete.
        if (mTutorialManager != null)
        {
            mTutorialManager.EndTutorialEarly();
        }
        DispatchWinCondition();

        // The next level is unlocked before any victory visuals play.
        Managers.LevelManager.UnlockNextLevel();

        GameObject endBurstPrefab = Managers.LevelManager.GetCurrentEnvironmentSettings().EndBurstPrefab;

        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            // Each queue is stopped and the environment's end-burst prefab is parented to that
            // queue's player, centred at local zero.
            commandQueue.StopCommands();
            GameObject endBurstObj = SceneUtil.InstantiatePrefabAtTransform(endBurstPrefab, commandQueue.TargetPlayer.transform, false);
            endBurstObj.transform.localPosition = Vector3.zero;
        }

        if (mTutorialManager != null)
        {
            // Polls once per frame until the tutorial reports its win conditions complete. Without
            // a tutorial manager the sequence skips this wait entirely.
            while (mTutorialManager.AreWinConditionsComplete() == false)
            {
                yield return new WaitForEndOfFrame();
            }
            mTutorialManager.EndTutorialEarly();
        }

        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            // When each of these animations finishes, the callback registered in SpawnPlayers
            // triggers PlayerVictoryAnimationCompletion.
            commandQueue.TargetPlayer.PalAnimator.PlayVictoryAnimation();
        }

        if (mVictoryAction != null)
        {
            mVictoryAction.ExecuteAction();
        }
    }

    private void PlayerVictoryAnimationCompletion()
    {
        // Runs once for each player whose victory animation reports completion, and each run
        // handles every player.
        StartCoroutine(PlayerVictoryAnimationCompletionCoroutine());
    }

    private IEnumerator PlayerVictoryAnimationCompletionCoroutine()
    {
        foreach (CompubotPlayer player in mPlayerList)
        {
            // Each player is hidden and a start-beam prefab is placed 1 unit below where the
            // player stood.
            player.PalAnimator.PlayIdleAnimation(false);
            player.gameObject.SetActive(false);

            GameObject endBeam = SceneUtil.InstantiatePrefabAtTransform(Managers.LevelManager.GetStartBeamInCurrentLevel(), transform, false);
            endBeam.transform.position = player.transform.position - new Vector3(0, 1.0f, 0);
        }
        // A 0.1-second pause comes after the beams appear and before the end action runs.
        yield return new WaitForSeconds(0.1f);

        if (mEndAction != null)
        {
            mEndAction.ExecuteAction();
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// role of this is to be the main function of the play/stop button
    /// </summary>
    public void PressCommandButton()
    {
        // Presses are ignored while the grid is inactive or during a death restart. Otherwise the
        // button toggles between play and stop, and the pushed-button event fires in both cases.
        if (mLevelGrid.gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (mIsRestarting)
        {
            return;
        }

        if (mIsPlayingCommands == false)
        {
            PlayCommands();
        }
        else
        {
            StopCommands();
        }
        DispatchPushedCommandButton();
    }

    public void PlayCommands()
    {
        // The finished-queue count is reset, then the grid and players are returned to the start
        // before every queue begins, so each run starts from the same state.
        mIsPlayingCommands = true;
        mNumFinishedCommandQueues = 0;
        mLevelGrid.ResetPosition();
        SetPlayersToStartPosition();
        bool commandExecuted = false;
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.RunAllCommands();
            // Players are reactivated and unfrozen, which undoes hiding or freezing left over from
            // a previous run.
            commandQueue.TargetPlayer.gameObject.SetActive(true);
            FreezePlayer(commandQueue.TargetPlayer, false);
            // The play analytics event is sent only when at least one queue has commands to run.
            if (commandQueue.CommandsToRunList.Count > 0)
            {
                commandExecuted = true;
            }
        }
        if (commandExecuted)
        {
            Debug.Log("Sending Event: PlayButton_On_World" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel);
            SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "PlayButton_On_World" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel, string.Empty, -1, false);
        }
        mControlCommands.ShowStopSprite();

        // The finished-queue list is cleared before the run events fire, so turn synchronization
        // starts empty.
        mFinishedCommandQueues.Clear();
        DispatchRunGame();
        DispatchCommandsRun();
    }

    public void StopCommands()
    {
        // After victory, stopping is refused so the end sequence is not reset under the player.
        if (mVictory == true)
        {
            return;
        }
        StartCoroutine(StopCommandsCoroutine());
    }

    private IEnumerator StopCommandsCoroutine()
    {
        // Stopping happens in the same call as StopCommands, because the coroutine runs to its
        // first yield immediately. Players are returned to idle and unfrozen at once.
        mIsPlayingCommands = false;
        mNumFinishedCommandQueues = 0;
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.StopCommands();
            commandQueue.TargetPlayer.PalAnimator.PlayIdleAnimation(true);
            FreezePlayer(commandQueue.TargetPlayer, false);
        }

        DispatchCommandsStopped();

        // The grid, players and button sprite are reset one frame after the queues are stopped and
        // the stop event is sent.
        yield return new WaitForEndOfFrame();
        mLevelGrid.ResetPosition();
        SetPlayersToStartPosition();
        ResetPlayers();
        mControlCommands.ShowStartSprite();
    }

    public void RestartCommands()
    {
        // The reset analytics event is sent only when there are queues. Play is then stopped and
        // every queue's commands are cleared with the false argument.
        if (mCommandQueueList.Count > 0)
        {
            SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Reset_Commands_On_World_" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel, string.Empty, -1, false);
        }
        StopCommands();
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.ClearAllCommands(false);
        }
    }

    /*! @brief Will delay the game to wherever the level is at
     */ 
    public void DelayGame(float waitTime)
    {
        // A request shorter than the remaining delay is ignored. With 1.5 s left, a 1.0 s request
        // does nothing, while a 3.0 s request tells every queue and obstacle to wait 3 s and sets
        // the timer to 3.
        if (waitTime < mGameDelayedTimer)
        {
            Debugger.Log("Will not delay game any further as the time designated is already lower than the remaining time");
            return;
        }

        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.SetWaitTime(waitTime);
            // Players are switched to the idle animation for the duration of the delay.
            commandQueue.TargetPlayer.PalAnimator.PlayIdleAnimation(false);
        }

        foreach (Obstacle obstacle in mLevelGrid.ObstacleList)
        {
            obstacle.DelayObstacle(waitTime);
        }

        mGameDelayedTimer = waitTime;

        // If a countdown is already running, only its timer is replaced; no second coroutine is
        // started.
        if (mGameDelayed)
        {
            return;
        }

        StartCoroutine(DelayGameCoroutine(waitTime));
    }

    private IEnumerator DelayGameCoroutine(float waitTime)
    {
        mGameDelayed = true;
        
        // The timer shrinks by the time ratio times the frame time, so a 3-second delay at ratio 2
        // ends after about 1.5 real seconds.
        while (mGameDelayedTimer > 0)
        {
            // Stopping play cancels the delay immediately and clears both the timer and the flag.
            if (mIsPlayingCommands == false)
            {
                mGameDelayedTimer = 0;
                mGameDelayed = false;
                yield break;
            }
            mGameDelayedTimer -= Managers.TimeManager.GetTimeRatio() * Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        mGameDelayedTimer = 0;
        mGameDelayed = false;
    }

    /*! @brief Checks to see if the input character is on a valid walkable space
     */
    public bool IsCharacterOnValidPosition(CompubotPlayer player)
    {
        // Only the player's current grid position is checked, and falling is not allowed in that
        // check.
        if (LevelGrid.IsAWalkableVector(player.mCurrentPosition, false))  
        {
            return true;
        }

        return false;
    }

    /*! @brief Checks to see if The input character can move forward one block( Move one position forward )
     */
    public bool CanMoveCharacterForward(Vector3 direction, Vector3 startPosition, bool canFall)
    {
        // Checks one step ahead: a start of (2,0,3) with direction (1,0,0) tests (3,0,3) for
        // walkability.
        Vector3 endPosition = startPosition + direction;

        if (LevelGrid.IsAWalkableVector(endPosition, canFall))
        {
            Debugger.Log("Can walk forward: " + startPosition + direction);
            return true;
        }

        return false;
    }

    public Vector3 FindCharacterMoveForwardPositionVector(Vector3 direction, Vector3 startPosition, bool canFall)
    {
        Vector3 endPosition = startPosition + direction;
        // Steps one direction ahead and lets the grid resolve the actual walkable position, taking
        // canFall into account.
        return LevelGrid.FindWalkableVector(endPosition, canFall);
    }

    public Vector3 FindWalkableDirection(Vector3 startPosition, bool canFall)
    {
        // Passes straight through to the grid.
        return LevelGrid.FindWalkableDirection(startPosition, canFall);
    }

    public bool Activate(Vector3 startPosition)
    {
        // Returns true whenever any block exists at the position, even if it has no ActivateBlock
        // and nothing is activated; it returns false only when no block is found.
        LevelBlock targetBlock = LevelGrid.GetLevelBlockFromPosition(startPosition);

        if (targetBlock != null)
        {
            if (targetBlock.GetComponent<ActivateBlock>() != null)
            {
                targetBlock.GetComponent<ActivateBlock>().Activate();
            }
            else
            {
                Debugger.Log("Could not detect an activate block");
            }
            return true;
        }

        return false;
    }

    public bool CheckWinCondition(Vector3 startPosition)
    {
        // The block under the position is checked first, then the level-wide condition. Either one
        // ends the game, but neither does during a death restart.
        LevelBlock targetBlock = LevelGrid.GetLevelBlockFromPosition(startPosition);

        if (targetBlock != null)
        {
            if (targetBlock.CheckWinCondition() && !mIsRestarting)
            {
                EndGame();
                return true;
            }
        }

        if (mLevelSettings.CheckWinCondition() && !mIsRestarting)
        {
            EndGame();
            return true;
        }

        return false;
    }

    private void StartLevelOnFirstCommand(RobotCommand robotCommand)
    {
        // Later command additions return here, so the start event is sent once per controller.
        if (mCommandAddedForFirstTime)
        {
            return;
        }

        Debug.Log("Sending Event: Start_On_World" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel);
        SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Start_On_World" + Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel, string.Empty, -1, false);

        mCommandAddedForFirstTime = true;
    }

    public void OnCommandFinished(CommandQueue commandQueue)
    {
        // Queues call this each time they finish a single command. The coroutine decides whether
        // all robots may advance together.
        StartCoroutine(OnCommandFinishedCoroutine(commandQueue));
    }

    private IEnumerator OnCommandFinishedCoroutine(CommandQueue commandQueue)
    {
        // Finished commands are not recorded while a game delay is counting down.
        while (GameDelayed)
        {
            yield return new WaitForEndOfFrame();
        }

        Debugger.Log("Finished Command Queue: " + commandQueue.name);
        if (commandQueue == null)
        {
            Debugger.LogError("COMMAND QUEUE IS NULL: " + commandQueue);
        }
        else
        {
            // A null queue is logged instead of being recorded.
            mFinishedCommandQueues.Add(commandQueue);
        }

        // This refers to the same list as mFinishedCommandQueues, not a copy, so the Clear at the
        // end of the turn empties it as well.
        List<CommandQueue> finishedQueues = mFinishedCommandQueues;

        int numMatchingCommands = 0;
        bool runCommand = false;

        // Counts finished entries that belong to registered queues and adds registered queues
        // other than the caller that are already complete. With A, B and C registered: A finishing
        // gives 1, B finishing gives 2, and C finishing gives 3, so the turn advances. If C had
        // already completed, B's finish gives 2 + 1 = 3 and the turn advances without C.
        foreach (CommandQueue commandFinished in mFinishedCommandQueues)
        {
            foreach (CommandQueue commandQueueRegistered in mRegisteredCommandQueues)
            {
                if (commandFinished == commandQueueRegistered)
                {
                    numMatchingCommands++;
                }
            }
        }

        foreach (CommandQueue commandQueueRegistered in mRegisteredCommandQueues)
        {
            if (commandQueueRegistered.IsComplete() && commandQueueRegistered != commandQueue)
            {
                numMatchingCommands++;
            }
        }

        if (numMatchingCommands >= mRegisteredCommandQueues.Count)
        {
            runCommand = true;
        }

        if (runCommand)
        {
            // Listeners are told a new step is running, and any delay they start is waited out
            // before commands move.
            DispatchCommandsRun();
            while (GameDelayed)
            {
                yield return new WaitForEndOfFrame();
            }

            // If the next command is conflicting, then don't perform any commands for that robot
            foreach (CommandQueue finishedQueue in finishedQueues)
            {
                if (finishedQueue.IsComplete() == false)
                {
                    finishedQueue.CheckNextCommandForConflicts();
                }
            }

            // If the command queue does not have a function, then immediately run the commands once they're spotted to save space
            foreach (CommandQueue finishedQueue in finishedQueues)
            {
                if (finishedQueue.IsComplete() == false && finishedQueue.GetComponent<CommandFunction>() == null)
                {
                    finishedQueue.CheckAndRunNextCommand();
                }
            }

            // If another command queue won't run until it finds a conflict or until a function is found, then run the next command!
            foreach (CommandQueue finishedQueue in finishedQueues)
            {
                CommandFunction commandFunction = finishedQueue.GetComponent<CommandFunction>();
                if (finishedQueue.IsComplete() == false && commandFunction != null)
                {
                    finishedQueue.CheckAndRunNextCommand();
                }
            }
            // Resets the finished list for the next turn and counts the completed turn.
            mFinishedCommandQueues.Clear();

            mCurrentTurnCounter++;
        }
    }

    private void OnFinishedCommandQueue()
    {
        // Running out of commands during a death restart is ignored, so the lose path fires only
        // once.
        if (mIsRestarting)
        {
            return;
        }

        StartCoroutine(OnFinishedCommandQueueCoroutine());
    }

    private IEnumerator OnFinishedCommandQueueCoroutine()
    {
        // All players go idle, then a pause of one time unit from TimeManager follows before this
        // queue is counted as done.
        foreach (CommandQueue commandQueue in mCommandQueueList)
        {
            commandQueue.TargetPlayer.PalAnimator.PlayIdleAnimation(false);
        }

        yield return Managers.TimeManager.WaitForTime(1);

        mNumFinishedCommandQueues++;
        // Play stops only once every queue in mCommandQueueList has run dry. The failure action
        // and lose event fire only when a failure action is assigned.
        if (mNumFinishedCommandQueues >= mCommandQueueList.Count)
        {
            StopCommands();

            mIsPlayingCommands = false;

            // Executes action after level is done, for example, advance the dialogue after attempt
            if (mFailureAction != null)
            {
                mFailureAction.ExecuteAction();
                DispatchLoseCondition();
            }
        }
    }

    private void OnGridDisable()
    {
        // Disabling the grid stops any running commands.
        StopCommands();
    }

    /// <summary>
    /// Used for registration when the pushed command is played
    /// </summary>
    public void RegisterPushedCommandButtonListener(System.Action listener)
    {
        // Each event pair adds or removes a listener, and its Dispatch method does nothing when no
        // listener is subscribed.
        pushedCommandButton += listener;
    }
    public void UnregisterPushedCommandButtonListener(System.Action listener)
    {
        pushedCommandButton -= listener;
    }
    protected void DispatchPushedCommandButton()
    {
        if (pushedCommandButton == null)
        {
            return;
        }
        pushedCommandButton();
    }
    protected event System.Action pushedCommandButton;

    /// <summary>
    /// Used when the game starts
    /// </summary>
    public void RegisterRunGameListener(System.Action listener)
    {
        // The run event fires once per PlayCommands, after the finished-queue list is cleared.
        runGame += listener;
    }
    public void UnregisterRunGameListener(System.Action listener)
    {
        runGame -= listener;
    }
    protected void DispatchRunGame()
    {
        if (runGame == null)
        {
            return;
        }
        runGame();
    }
    protected event System.Action runGame;

    public void RegisterCommandsStoppedListener(System.Action listener)
    {
        // The stop event fires in the first frame of stopping, before the grid and players are
        // reset.
        commandsStopped += listener;
    }
    public void UnregisterCommandsStoppedListener(System.Action listener)
    {
        commandsStopped -= listener;
    }
    protected void DispatchCommandsStopped()
    {
        if (commandsStopped == null)
        {
            return;
        }
        commandsStopped();
    }
    protected event System.Action commandsStopped;

    public void RegisterCommandsRunListener(System.Action listener)
    {
        // The commands-run event fires at the start of each play and again each time a
        // synchronized turn advances.
        commandsRun += listener;
    }
    public void UnregisterCommandsRunListener(System.Action listener)
    {
        commandsRun -= listener;
    }
    protected void DispatchCommandsRun()
    {
        if (commandsRun == null)
        {
            return;
        }
        commandsRun();
    }
    protected event System.Action commandsRun;

    public void RegisterWinConditionListener(System.Action listener)
    {
        // The win event fires once per level, from EndGameCoroutine, before the next level is
        // unlocked.
        winCondition += listener;
    }
    public void UnregisterWinConditionListener(System.Action listener)
    {
        winCondition -= listener;
    }
    protected void DispatchWinCondition()
    {
        if (winCondition == null)
        {
            return;
        }
        winCondition();
    }
    protected event System.Action winCondition;

    public void RegisterLoseConditionListener(System.Action listener)
    {
        // The lose event fires after a death teardown, or when all queues run dry and a failure
        // action is assigned.
        loseCondition += listener;
    }
    public void UnregisterLoseConditionListener(System.Action listener)
    {
        loseCondition -= listener;
    }
    protected void DispatchLoseCondition()
    {
        if (loseCondition == null)
        {
            return;
        }
        loseCondition();
    }
    protected event System.Action loseCondition;
    #endregion  // Functions
}
