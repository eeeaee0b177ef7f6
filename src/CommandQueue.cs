/*
 * Holds an ordered list of RobotCommand objects and plays them one at a time on a target
 * CompubotPlayer, tracking progress in mCurCommandNum. RunAllCommands resets state and starts the
 * first command. A command reports completion through OnCommandFinished, which waits out any wait
 * time and delay, checks the win condition, advances the index, and then raises commandFinished or
 * ends the queue. Nothing in this class calls CheckAndRunNextCommand after a finish; it only
 * raises the event. FUNCTION commands carry their own nested CommandQueue, and halting, counting,
 * clearing, freezing and wait times recurse into them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommandQueue : MonoBehaviour {
    [SerializeField]
    CompubotPlayer mTargetPlayer;
    [SerializeField]
    MemoryPanel mMemoryPanel;
    [SerializeField]
    CommandListButtonGenerator mCommandListButtonGenerator;
    /// <summary>
    /// Commands in play order; mCurCommandNum indexes into it.
    /// </summary>
    [SerializeField]
    List<RobotCommand> mCommandsToRunList;
    /// <summary>
    /// A separate set from the play list: DelayedStart listens to these, SetTarget targets them,
    /// FindRegisteredCommand searches them and RemoveRegisteredCommand deletes from them.
    /// </summary>
    [SerializeField]
    List<RobotCommand> mRegisteredCommandsList;
    /// <summary>
    /// Index of the command playing or last played; a value at or beyond the list count means none
    /// remain.
    /// </summary>
    [SerializeField]
    int mCurCommandNum = 0;
    /// <summary>
    /// Set by RunAllCommands to the count of non-function commands, including those inside nested
    /// function queues.
    /// </summary>
    [SerializeField]
    public int mTotalNumberOfCommands = 0;
    [SerializeField]
    public bool mIsPlayingCommand = false;

    [SerializeField]
    bool mRegisteredThisQueue = true;
    public bool RegisteredThisQueue {
        get { return mRegisteredThisQueue; }
    }

    /// <summary>
    /// Passed to WaitForTime after every finished command.
    /// </summary>
    float mDelayBetweenCommands = 0f;
    /// <summary>
    /// Set by SetWaitTime and counted down in OnCommandFinishedCoroutine before the queue advances.
    /// </summary>
    float mWaitTime = 0f;

    /// <summary>
    /// Starts true, so completions are ignored until RunCommand clears it.
    /// </summary>
    bool mCommandsHalted = true;
    /// <summary>
    /// When set, CheckAndRunNextCommand wraps back to the first command instead of ending.
    /// </summary>
    public bool mInfiniteLoop = false;
    /// <summary>
    /// When set, commands play through PlayFrozenCommand instead of PlayCommand.
    /// </summary>
    bool mCommandsFrozen = false;
    bool mIsPaused;

    /// <summary>
    /// Set when the end is reached; RunCommand refuses to start while it is true, and
    /// RunAllCommands clears it.
    /// </summary>
    bool mIsComplete = false;

    /* Properties */
    public CompubotPlayer TargetPlayer {
        get { return mTargetPlayer; }
    }
    public MemoryPanel MemoryPanel {
        get { return mMemoryPanel; }
    }
    public List<RobotCommand> CommandsToRunList {
        get { return mCommandsToRunList; }
        set { mCommandsToRunList = value; }
    }
    public List<RobotCommand> RegisteredCommandsList {
        get { return mRegisteredCommandsList; }
    }
    public int CurCommandNum {
        get { return mCurCommandNum; }
        set { mCurCommandNum = value; }
    }
    public bool CommandsHalted {
        get { return mCommandsHalted; }
        // The nested queue's setter does the same, so halting reaches every level of nested
        // functions.
        set { 
            mCommandsHalted = value;
            foreach (RobotCommand command in mCommandsToRunList) {
                if (command.CommandType.Equals(Commands.Names.FUNCTION)) {
                    command.GetComponent<CommandFunction>().MyCommandQueue.CommandsHalted = value;
                }
            }
        }
    }

    // Broadcastable Events
    protected event System.Action<RobotCommand> commandAdded;
    protected event System.Action lastCommandFinished;
    /// <summary>
    /// CreateNewCommandAndButton hands this delegate to nested function queues, so their
    /// completions reach the same listeners.
    /// </summary>
    protected event System.Action<CommandQueue> commandFinished;

    void VerifySerialization() {

    }

    void Awake() {
        VerifySerialization();

    }

    void Start() {
        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart() {
        // Waiting one frame delays listener registration until after other objects' Start methods
        // have run.
        yield return new WaitForEndOfFrame();

        // Some of my logic to get the effect to run keeps having to run for the next queue to configure it's targets so I have to do this hack to make it work
        foreach (RobotCommand command in mRegisteredCommandsList) {
            RegisterCommandProperties(command);
        }
    }

    void OnDestroy() {
        foreach (RobotCommand command in mRegisteredCommandsList) {
            UnregisterCommandProperties(command);
        }
        
        // Unregister from the pre added commands I addded
        foreach (RobotCommand command in mCommandsToRunList) {
            command.UnregisterCommandFinishedListener(OnCommandFinished);
        }
    }

    /// <summary>
    /// Must be called so the generator registers its memory slots; it also initializes the function
    /// components among the registered commands.
    /// </summary>
    public void Initialize() {
        if(mCommandListButtonGenerator != null) {
            mCommandListButtonGenerator.Initialize();
        }

        foreach (RobotCommand command in mRegisteredCommandsList) {
            CommandFunction commandFunction = command.GetComponent<CommandFunction>();

            if(commandFunction != null) {
                // Make sure to do this, happens after the start method is called unfortunately.
                commandFunction.Initialize();
            }
        }
    }

    /// <summary>
    /// Each call adds OnCommandFinished again, because += on a delegate does not skip duplicates;
    /// OnDestroy removes it once.
    /// </summary>
    public void RegisterPreAddedCommands() {
        foreach (RobotCommand command in mCommandsToRunList) {
            command.RegisterCommandFinishedListener(OnCommandFinished);
        }
    }

    /// <summary>
    /// Only registered commands get the new target; commands in the play list keep the target
    /// copied when they were created.
    /// </summary>
    public void SetTarget(CompubotPlayer target) {
        mTargetPlayer = target;

        foreach (RobotCommand command in mRegisteredCommandsList) {
            command.mTargetPlayer = mTargetPlayer;
        }
    }

    public void RunAllCommands() {
        mCurCommandNum = 0;
        mWaitTime = 0;
        mIsPlayingCommand = true;
        // For example, [Forward, FUNCTION(Jump, Forward), Jump] counts 1 + 2 + 1 = 4, and a
        // function with no commands counts 0.
        mTotalNumberOfCommands = CalculateTotalCommands();
        mIsComplete = false;

        RunCommand();
    }

    public void StopCommands() {
        CommandsHalted = true;

        foreach (RobotCommand command in mCommandsToRunList) {
            command.TurnHighlightOn(false, false);
        }
    }

    int CalculateTotalCommands() {
        int total = 0;

        for (int i = 0; i < mCommandsToRunList.Count; i++) {
            if (mCommandsToRunList[i].CommandType.Equals(Commands.Names.FUNCTION)) {
                total += mCommandsToRunList[i].GetComponent<CommandFunction>().MyCommandQueue.CalculateTotalCommands();
            }
            else {
                total++;
            }
        }

        return total;
    }

    void RunCommand() {
        if(mIsComplete) {
            return;
        }

        // Stops when the game master is not playing commands or victory has already been reached.
        if (CompubotGameMaster.instance.IsPlayingCommands == false || CompubotGameMaster.instance.Victory) {
            Debugger.Log("Can no longer run commands");
            return;
        }
        mIsPlayingCommand = true;
        // Clearing the halt also clears it on every nested function queue through the setter.
        CommandsHalted = false;

        StartCoroutine(RunCommandsCoroutine());
    }

    IEnumerator RunCommandsCoroutine() {

        // Handling for if this is to call a function command but there is no commands
        if(mCommandsToRunList.Count == 0) {
            OnCommandFinished();
            yield break;
        }
        // Past the end, it raises lastCommandFinished and marks the queue complete without playing
        // anything.
        if (mCurCommandNum >= mCommandsToRunList.Count) {
            DispatchLastCommandFinished();
            mIsComplete = true;
            Debugger.Log("Cannot run, there are no commands remaining: " + transform.name);
            yield break;
        }

        Debugger.Log("CommandQueue: " + transform.name + " - Playing Command: " + mCommandsToRunList[mCurCommandNum].CommandType.ToString());
        if (mCommandsFrozen) {
            mCommandsToRunList[mCurCommandNum].PlayFrozenCommand(mTargetPlayer);
        }
        else {
            mCommandsToRunList[mCurCommandNum].PlayCommand(mTargetPlayer);
        }
        // Completion comes back later through the command's finished event into OnCommandFinished.
        mCommandsToRunList[mCurCommandNum].TurnHighlightOn(true, true);
        
        yield return null;
    }

    /// <summary>
    /// A copy is iterated because RemoveCommand edits mCommandsToRunList. With destroyCommand,
    /// nested function queues are also cleared and destroyed before each object is destroyed. The
    /// generator then clears its buttons, and the queues of registered function commands are
    /// cleared without destruction.
    /// </summary>
    public void ClearAllCommands(bool destroyCommand = false) {
        Debugger.Log("Clearing Commands: " + transform.name);

        List<RobotCommand> commandsList = new List<RobotCommand>();
        foreach (RobotCommand command in mCommandsToRunList) {
            commandsList.Add(command);
        }
        foreach (RobotCommand command in commandsList) {
            RemoveCommand(command);
            if (destroyCommand) {
                if (command.CommandType.Equals(Commands.Names.FUNCTION)) {
                    command.GetComponent<CommandFunction>().MyCommandQueue.ClearAllCommands(true);
                }
                Destroy(command.gameObject);
            }
        }
        commandsList.Clear();

        if(mCommandListButtonGenerator != null) {
            mCommandListButtonGenerator.ClearAllCommands();
        }

        foreach (RobotCommand command in mRegisteredCommandsList) {
            if (command.GetComponent<CommandFunction>() != null) {
                command.GetComponent<CommandFunction>().MyCommandQueue.ClearAllCommands();
            }
        }
    }

    /// <summary>
    /// The wait is routed down to the queue whose command is actually playing. If the current
    /// command is a FUNCTION whose own current command is Forward, the nested queue's mWaitTime is
    /// set. Nothing is set when the index is past the end.
    /// </summary>
    public void SetWaitTime(float waitTime) {
        if (mCurCommandNum >= mCommandsToRunList.Count) {
            return;
        }
        if (mCommandsToRunList[mCurCommandNum].CommandType.Equals(Commands.Names.FUNCTION)) {
            CommandFunction function = mCommandsToRunList[mCurCommandNum].GetComponent<CommandFunction>();
            if (function != null) {
                function.MyCommandQueue.SetWaitTime(waitTime);
            }
        }
        else {
            mWaitTime = waitTime;
        }
    }

    public void FreezeCommands(bool freeze) {
        mCommandsFrozen = freeze;

        // recursively freeze commands on the functions
        foreach (RobotCommand robotCommand in mCommandsToRunList) {
            // Any command with a CommandFunction component recurses, whatever its CommandType.
            if (robotCommand.GetComponent<CommandFunction>()) {
                robotCommand.GetComponent<CommandFunction>().MyCommandQueue.FreezeCommands(freeze);
            }
        }
    }

    public RobotCommand FindRegisteredCommand(string commandName) {
        foreach (RobotCommand registeredCommand in mRegisteredCommandsList) {
            // Matches the enum name as text and returns the first match; on no match it logs a
            // warning and returns null.
            if (registeredCommand.CommandType.ToString() == commandName) {
                return registeredCommand;
            }
        }

        Debugger.LogWarning("Could not find registered command: " + commandName);
        return null;
    }

    public void RemoveRegisteredCommand(Commands.Names commandName) {
        RobotCommand commandToRemove = null;
        // Without a break the last match wins, and only that one command is removed and destroyed.
        foreach (RobotCommand registeredCommand in mRegisteredCommandsList) {
            if(registeredCommand.CommandType == commandName) {
                commandToRemove = registeredCommand;
            }
        }
        if(commandToRemove != null) {
            mRegisteredCommandsList.Remove(commandToRemove);
            Destroy(commandToRemove.gameObject);
        }
    }

    // Function CommandQueue setup
    public RobotCommand CreateNewCommandAndButton(RobotCommand command, int index = -1) {
        RobotCommand robotCommand = mCommandListButtonGenerator.GenerateButton(command, index);
        robotCommand.mTargetPlayer = mTargetPlayer;
        if(index == -1) {
            mCommandsToRunList.Add(robotCommand);
        }
        else {
            mCommandsToRunList.Insert(index, robotCommand);
        }

        CommandFunction functionCommand = command.GetComponent<CommandFunction>();
        CommandFunction copyCommand = robotCommand.GetComponent<CommandFunction>();
        if (functionCommand != null && copyCommand != null) {
            copyCommand.mIsMasterQueue = false;

            if (copyCommand.MasterFunction == null) {
                copyCommand.SetMasterFunction(functionCommand);
            }
            copyCommand.MyCommandQueue.commandFinished = commandFinished;
        }

        robotCommand.SetParentCommandQueue(this);
        robotCommand.RegisterCommandFinishedListener(OnCommandFinished);

        // Raised with the source command passed in, not the newly created copy.
        DispatchCommandAdded(command);

        return robotCommand;
    }

    /// <summary>
    /// Appends to the play list without creating a button.
    /// </summary>
    public void AddCommand(RobotCommand command) {
        mCommandsToRunList.Add(command);
        RegisterCommandProperties(command);
    }

    public void RemoveCommand(RobotCommand command) {
        // check if it exists in the list first
        if(command != null && mCommandsToRunList.Contains(command) == true) {
            CommandFunction functionCommand = command.GetComponent<CommandFunction>();
            if (functionCommand != null) {
                functionCommand.UnlinkExtraMemoryBar();
            }

            mCommandsToRunList.Remove(command);
            command.UnregisterCommandFinishedListener(OnCommandFinished);
        }
    }

    public RobotCommand GetCurrentCommand() {
        if (CurCommandNum < mCommandsToRunList.Count) {
            return mCommandsToRunList[CurCommandNum];
        }
        else {
            return null;
        }
    }

    public bool IsComplete() {
        if(mIsComplete) {
            return true;
        }
        else {
            return false;
        }
    }

    public void RegisterCommandProperties(RobotCommand command) {
        command.RegisterCommandFinishedListener(OnCommandFinished);
    }

    void UnregisterCommandProperties(RobotCommand command) {
        command.UnregisterCommandFinishedListener(OnCommandFinished);
    }

    // CALLBACK FUNCTIONS
    public void OnCommandFinished() {
        mIsPlayingCommand = false;

        if(mCommandsHalted) {
            // we got here so early commands are still showing as highlighted.
            return;
        }

        StartCoroutine(OnCommandFinishedCoroutine());
    }

    IEnumerator OnCommandFinishedCoroutine() {
        Debugger.Log(transform.name + "Total Commands: " + mCommandsToRunList.Count);
        yield return new WaitForEndOfFrame();

        while (mWaitTime > 0) {
            // Wait time runs at the game's time ratio: with a wait of 1 and a ratio of 2, about
            // 0.5 real seconds pass.
            mWaitTime -= Time.deltaTime * Managers.TimeManager.GetTimeRatio();
            yield return new WaitForEndOfFrame();
        }

        if (mCurCommandNum < mCommandsToRunList.Count) {
            mCommandsToRunList[mCurCommandNum].TurnHighlightOn(false, false);
        }

        // A win stops the queue without advancing or raising any event.
        if(CompubotGameMaster.instance.CheckWinCondition(mTargetPlayer.mCurrentPosition)) {
            mTargetPlayer.PalAnimator.PlayIdleAnimation(false);
            yield break;
        }

        if (mCurCommandNum < mCommandsToRunList.Count) {
            Debugger.Log("Finished Command: " + mCommandsToRunList[mCurCommandNum].CommandType.ToString());
        }

        yield return StartCoroutine(Managers.TimeManager.WaitForTime(mDelayBetweenCommands));

        if (CompubotGameMaster.instance.IsPlayingCommands == false) {
            Debugger.Log("Cannot run anymore commands, command queue is stopped");
            yield break;
        }
        // After the last command finishes, a 3-command queue reaches index 3. A function queue
        // then ends itself, while any other queue raises commandFinished and leaves ending to
        // CheckAndRunNextCommand.
        mCurCommandNum++;
        Debugger.Log(transform.name + "- CommandNum: " + mCurCommandNum);
        if (mCurCommandNum < mCommandsToRunList.Count) {
            DispatchCommandFinished(this);
        }
        else if (GetComponent<CommandFunction>() != null) {
                EndCommandQueue();
        }
        else {
            DispatchCommandFinished(this);
        }
    }

    /// <summary>
    /// Refuses while mIsPlayingCommand is set, which only OnCommandFinished clears. In loop mode
    /// the index wraps to 0 once it is at or past Count - 1. Otherwise it runs the command at the
    /// index, or ends the queue when none remain.
    /// </summary>
    public void CheckAndRunNextCommand() {
        if (mIsPlayingCommand) {
            Debugger.Log("COULD NOT PLAY COMMAND: " + transform.name);
            return;
        }

        if (mInfiniteLoop) {
            if (mCurCommandNum >= mCommandsToRunList.Count - 1) {
                mCurCommandNum = 0;
            }
            RunCommand();
        }
        else if (mCurCommandNum < mCommandsToRunList.Count) {
            RunCommand();
        }
        else {
            // We reached the end of the command queue make sure we can play commands again.
            EndCommandQueue();
        }
    }

    public void CheckNextCommandForConflicts() {
        // Check to see if the command targeting our desintation
        if (mCurCommandNum < mCommandsToRunList.Count) {
            CommandForward forwardCommand = CommandsToRunList[mCurCommandNum] as CommandForward;
            if (forwardCommand != null) {
                forwardCommand.RequestBlockLanding(mTargetPlayer);
            }

            CommandJump jumpCommand = CommandsToRunList[mCurCommandNum] as CommandJump;
            if (jumpCommand != null) {
                jumpCommand.RequestBlockLanding(mTargetPlayer);
            }
        }
    }

    void EndCommandQueue() {
        Debugger.Log("There are no commands left:" + transform.name);
        // The index goes back to 0 so a later RunAllCommands starts from the beginning;
        // mIsComplete blocks RunCommand until then.
        mCurCommandNum = 0;

        DispatchLastCommandFinished();

        mIsComplete = true;
    }

    /* Event Dispatchers */

    // Command Added
    public void RegisterCommandAddedListener(System.Action<RobotCommand> listener) {
        commandAdded += listener;
    }
    public void UnregisterCommandAddedListener(System.Action<RobotCommand> listener) {
        commandAdded -= listener;
    }
    protected void DispatchCommandAdded(RobotCommand command) {
        if (commandAdded != null)
            commandAdded(command);
    }

    // Last Command Finished
    public void RegisterLastCommandFinishedListener(System.Action listener) {
        lastCommandFinished += listener;
    }
    public void UnregisterLastCommandFinishedListener(System.Action listener) {
        lastCommandFinished -= listener;
    }
    protected void DispatchLastCommandFinished() {
        if (lastCommandFinished != null)
            lastCommandFinished();
    }

    // Command Finished
    public void RegisterCommandFinishedListener(System.Action<CommandQueue> listener) {
        commandFinished += listener;
    }
    public void UnregisterCommandFinishedListener(System.Action<CommandQueue> listener) {
        commandFinished -= listener;
    }
    protected void DispatchCommandFinished(CommandQueue queue) {
        if (commandFinished != null)
            commandFinished(queue);
    }

    /// <summary>
    /// Replaces this queue's listeners with the other queue's listener set as it is at this moment.
    /// </summary>
    public void CopyCommandFinished(CommandQueue commandQueue) {
        commandFinished = commandQueue.commandFinished;
    }
}
