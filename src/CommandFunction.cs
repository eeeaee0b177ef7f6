/*
 * Runs a function as a single robot command by playing its own CommandQueue. A master function
 * holds the defining commands; each copy refers to its master and, when played, rebuilds its queue
 * by instantiating the master's commands as children, each linked back to its source through a
 * FunctionCommandLinker for highlighting. Queue listeners attached after a short startup delay
 * report each child finish to the game master and the final finish to the parent queue. A queue's
 * mInfiniteLoop flag marks a function containing a call to its own master and can let playback
 * keep the built children instead of rebuilding them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityLib;
using System.Collections;
using Commands;
using System.Collections.Generic;

public class CommandFunction : RobotCommand
{
    [SerializeField]
    private CommandFunction mMasterFunction = null;

    [SerializeField]
    private CommandQueue mMyCommandQueue;

    [SerializeField]
    private GameObject mExtraMemoryBar;

    bool mInfiniteLoop = false;
    [SerializeField]
    public bool mIsMasterQueue = true;
    bool mFinishedFunction = false;

    public CommandFunction MasterFunction
    {
        get { return mMasterFunction; }
    }

    public CommandQueue MyCommandQueue
    {
        get { return mMyCommandQueue; }
    }

    /// <summary>
    /// Set on copies created inside another function's rebuilt queue; such copies keep their list
    /// at startup and skip the changed-list rebuild path.
    /// </summary>
    public bool mIsFunctionInFunction = false;

    protected override void Awake()
    {
        base.Awake();
        mCommandType = Names.FUNCTION;
    }

    private void Start()
    {
        StartCoroutine(DelayedStartCoroutine());
    }

    private IEnumerator DelayedStartCoroutine()
    {
        mMyCommandQueue = GetComponent<CommandQueue>();

        if (!mIsMasterQueue)
        {
            CommandListButtonGenerator listMaker = GetComponent<CommandListButtonGenerator>();
            if (listMaker != null)
            {
                Destroy(listMaker);
            }

            if(!mIsFunctionInFunction)
                mMyCommandQueue.CommandsToRunList.Clear();
        }

        // The target and finish listeners are attached only after five end-of-frame waits, so a
        // queue that finishes before then does not report through this function.
        int x = 0;
        while( x < 5)
        {
            yield return new WaitForEndOfFrame();
            x += 1;
        }

        if (mTargetPlayer != null)
        {
            mMyCommandQueue.SetTarget(mTargetPlayer);
        }

        // The last-command listener reports the function itself as finished; the per-command
        // listener forwards every child finish.
        mMyCommandQueue.RegisterLastCommandFinishedListener(FinishCommandFunction);

        mMyCommandQueue.RegisterCommandFinishedListener(FinishedAChildCommand);

        yield return null;
        
    }

    private void OnDestroy()
    {
        // Clears child commands, destroys the extra memory bar only for a master that still owns
        // it, and releases a self-recursion flag through RemoveCommand.
        if (mMyCommandQueue != null)
        {
            mMyCommandQueue.ClearAllCommands();
        }

        Debugger.Log("I AM BEING DESTROYED: " + this.name);

        if (mExtraMemoryBar != null && mIsMasterQueue)
        {
            Destroy(mExtraMemoryBar.gameObject);
            mExtraMemoryBar = null;
        }

        RemoveCommand(this);
    }

    public override void PlayCommand(CompubotPlayer targetPlayer)
    {
        // Only copies rebuild; afterwards the master's queue position is reset to its first
        // command.
        if (mMasterFunction != null)
        {
            SetupNewCommands();
            mMasterFunction.MyCommandQueue.CurCommandNum = 0;
        }

        // A function instantiated as a child lights up the command it was copied from while it
        // runs.
        FunctionCommandLinker linker = gameObject.GetComponent<FunctionCommandLinker>();
        if(linker != null)
        {
            linker.SourceCommand.TurnHighlightOn(true, true);
        }
       
            mMyCommandQueue.RunAllCommands();
        
    }
    public override void PlayFrozenCommand(CompubotPlayer targetPlayer)
    {
        PlayCommand(targetPlayer);
    }

    public void Initialize()
    {
        mMyCommandQueue.Initialize();
    }

    /// <summary>
    /// Drops the reference so OnDestroy no longer destroys the bar.
    /// </summary>
    public void UnlinkExtraMemoryBar()
    {
        mExtraMemoryBar = null;
    }

    public void SetMasterFunction(CommandFunction masterFunction)
    {
        mMasterFunction = masterFunction;
    }

    public void SetupNewCommands()
    {
        Debugger.Log("Setting up Commands: " + this.name);
        // && binds before ||, so the queue is rebuilt when it is not marked as a loop, or when the
        // master's list has changed and this is not a nested function; otherwise the existing
        // children are kept.
        if (mMyCommandQueue.mInfiniteLoop == false|| AreCommandsChangedFromMasterFunction() && !mIsFunctionInFunction)
        {
            if (mMyCommandQueue.CommandsToRunList.Count != 0)
            {
                mMyCommandQueue.ClearAllCommands();
            }
            foreach (RobotCommand rc in mMasterFunction.MyCommandQueue.CommandsToRunList)
            {

                CommandFunction rcFunct = rc.GetComponent<CommandFunction>();

                // A child function whose master is this function's own master means the function
                // calls itself; each command overwrites the flag, so after the loop it reflects
                // only the last command in the master's list.
                if (rcFunct != null)
                {
                    if (rcFunct.MasterFunction == MasterFunction)
                    {
                        mMyCommandQueue.mInfiniteLoop = true;
                    }
                    else
                    {
                        MyCommandQueue.mInfiniteLoop = false;
                    }
                    
                }
                else
                {
                    MyCommandQueue.mInfiniteLoop = false;
                }



                // Each source command is cloned under this object, added to the queue and linked
                // to its source; the clone's image is hidden.
                GameObject command = SceneUtil.InstantiatePrefabAtTransform(rc.gameObject, transform, false);
                command.name += "_Child";

                Debugger.Log("Creating Child: " + command.name);
                RobotCommand childCommand = command.GetComponent<RobotCommand>();
                if (childCommand != null)
                {
                    mMyCommandQueue.AddCommand(childCommand);

                    FunctionCommandLinker linker = childCommand.gameObject.AddComponent<FunctionCommandLinker>();
                    linker.SetSourceCommand(rc);
                    linker.SetMyCommand(childCommand);

                    Image reducedImage = childCommand.GetComponent<Image>();
                    if (reducedImage != null)
                    {
                        reducedImage.enabled = false;
                    }

                    if (MyParentCommandQueue.MemoryPanel != null)
                    {
                        linker.SetCursorObject(MyParentCommandQueue.MemoryPanel.CursorObject);
                    }
                    // Nested clones share this queue's finish callbacks, treat it as their parent
                    // and inherit its loop flag.
                    CommandFunction function = childCommand.GetComponent<CommandFunction>();
                    if (function != null)
                    {
                        function.MyCommandQueue.CopyCommandFinished(MyCommandQueue);
                        function.SetParentCommandQueue(MyCommandQueue);
                        function.mIsFunctionInFunction = true;

                        function.MyCommandQueue.mInfiniteLoop = mMyCommandQueue.mInfiniteLoop;
                    }

                }
            }
        }
        else
        {
            // A kept loop queue re-highlights the source of each nested function command.
            if (MyCommandQueue.mInfiniteLoop)
            {
                foreach (RobotCommand rc in MyCommandQueue.CommandsToRunList)
                {
                    if (rc.CommandType == Names.FUNCTION)
                    {

                        FunctionCommandLinker linker = rc.GetComponent<FunctionCommandLinker>();
                        if (linker != null)
                        {
                            linker.SourceCommand.TurnHighlightOn(true, true);
                        }
                         
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when this function's queue runs its last command: tells the parent queue that one
    /// command finished and turns the source highlight off.
    /// </summary>
    private void FinishCommandFunction()
    {
        MyParentCommandQueue.OnCommandFinished();

        FunctionCommandLinker linker = gameObject.GetComponent<FunctionCommandLinker>();
        if (linker != null)
        {
            linker.SourceCommand.TurnHighlightOn(false, false);
        }
        
        mFinishedFunction = true;
    }

    /// <summary>
    /// When a function whose parent queue is its master's own queue is destroyed, the master's
    /// queue is no longer marked as a loop.
    /// </summary>
    void RemoveCommand(RobotCommand rc)
    {
        CommandFunction function = rc.GetComponent<CommandFunction>();
        if (function != null)
        {
            if (function.MasterFunction != null)
            {
                if (function.MyParentCommandQueue != null)
                {
                    if (function.MasterFunction.MyCommandQueue == function.mMyParentCommandQueue)
                    {
                        function.MasterFunction.MyCommandQueue.mInfiniteLoop = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every child finish is reported to the game master with the parent queue, not this function's
    /// own queue.
    /// </summary>
    private void FinishedAChildCommand(CommandQueue commandQueue)
    {
        CompubotGameMaster.instance.OnCommandFinished(MyParentCommandQueue);
    }

    /// <summary>
    /// Compares this copy's queue with the master's by count, then by command type at each index,
    /// then, for functions, by master. A master list of [Forward, Function(A)] against a copy of
    /// [Forward, Function(B)] returns true at index 1.
    /// </summary>
    private bool AreCommandsChangedFromMasterFunction()
    {
        if (MyCommandQueue.CommandsToRunList.Count != MasterFunction.MyCommandQueue.CommandsToRunList.Count)
        {
            return true;
        }
        else
        {
            for (int i = 0; i < MyCommandQueue.CommandsToRunList.Count; i++)
            {
                if (MyCommandQueue.CommandsToRunList[i].CommandType != MasterFunction.MyCommandQueue.CommandsToRunList[i].CommandType)
                    return true;

                if(MyCommandQueue.CommandsToRunList[i].CommandType == Commands.Names.FUNCTION)
                {
                    if((MyCommandQueue.CommandsToRunList[i].GetComponent<CommandFunction>().MasterFunction !=
                        MasterFunction.MyCommandQueue.CommandsToRunList[i].GetComponent<CommandFunction>().MasterFunction))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
