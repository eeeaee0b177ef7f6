/*
 * A tutorial step that ends once the player adds a given sequence of commands to the command
 * queues. Awake subscribes CheckCommandQueues to every queue's command-added event. It then adopts
 * the registered command list of the queue with the most registered commands. InSceneSetup turns
 * the configured command names into RobotCommand references from that list. While the step is
 * active, each added command is collected and compared with the expected sequence. A full match
 * ends the tutorial and removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTriggerCommands : TutorialType
{
  [SerializeField]
  List<string> mStringCommandList = new List<string>();
  [SerializeField]
  List<RobotCommand> mRegisteredCommandList = new List<RobotCommand>();
  [SerializeField]
  List<RobotCommand> mCurrentCommandList = new List<RobotCommand>();
  [SerializeField]
  List<RobotCommand> mCommandsInQueue = new List<RobotCommand>();

  protected override void Awake()
  {
    base.Awake();

    mTutorialType = TutorialTypes.TUTORIAL_TRIGGER_COMMANDS;
    // Ties keep the earlier queue. Example: queues with 3, 5 and 4 registered commands give the
    // 5-command list. With no queues, the list stays null.
    List<RobotCommand> commandList = null;
    if (mGameMaster != null)
    {
      for (int i = 0; i < mGameMaster.CommandQueueList.Count; ++i)
      {
        CommandQueue queue = mGameMaster.CommandQueueList[i];
        queue.RegisterCommandAddedListener(this.CheckCommandQueues);

        if (commandList == null)
        {
          commandList = queue.RegisteredCommandsList;
        }
        else if (commandList.Count < queue.RegisteredCommandsList.Count)
        {
          commandList = queue.RegisteredCommandsList;
        }
      }

      // This is the queue's own list object, not a copy.
      mRegisteredCommandList = commandList;
    }
    else
    {
      Debug.LogError("Game Master was not initialized");
    }
  }
  
  override protected void OnDestroy()
  {
    base.OnDestroy();

    if (mGameMaster != null)
    {
      for (int i = 0; i < mGameMaster.CommandQueueList.Count; ++i)
      {
        CommandQueue queue = mGameMaster.CommandQueueList[i];
        queue.UnregisterCommandAddedListener(this.CheckCommandQueues);
      }
    }
  }

  public override void InSceneSetup()
  {
    // Only this path clears the expected list, so calling Initialize directly again appends the
    // commands a second time.
    mCurrentCommandList.Clear();
    this.Initialize(this.mStringCommandList);
  }

  public void Initialize(List<string> commandList)
  {
    mStringCommandList = commandList;
    
    for (int i = 0; i < mStringCommandList.Count; ++i)
    {
      this.AddCommands(mStringCommandList[i]);
    }
  }

  /// <summary>
  /// Names must match exactly, and unknown names add nothing. Every registered command of the
  /// matching component type is added. So if two registered commands carry CommandJump, "JUMP" adds
  /// both and the expected sequence grows by two.
  /// </summary>
  void AddCommands(string commandName)
  {
    if (mRegisteredCommandList.Count == 0)
    {
      return;
    }

    if (commandName == "MOVE_FORWARD")
    {
      for (int i = 0; i < mRegisteredCommandList.Count; ++i)
      {
        RobotCommand command = mRegisteredCommandList[i];
        if (command.GetComponent<CommandForward>() != null)
        {
          mCurrentCommandList.Add(command);
        }
      }
    }
    else if (commandName == "TURN_LEFT")
    {
      for (int i = 0; i < mRegisteredCommandList.Count; ++i)
      {
        RobotCommand command = mRegisteredCommandList[i];
        CommandTurn turnCommand = command.GetComponent<CommandTurn>();
        // TurnLeft separates left from right turn commands, which share the CommandTurn component.
        if (turnCommand != null && turnCommand.TurnLeft)
        {
          mCurrentCommandList.Add(command);
        }
      }
    }
    else if (commandName == "TURN_RIGHT")
    {
      for (int i = 0; i < mRegisteredCommandList.Count; ++i)
      {
        RobotCommand command = mRegisteredCommandList[i];
        CommandTurn turnCommand = command.GetComponent<CommandTurn>();
        if (turnCommand != null && !turnCommand.TurnLeft)
        {
          mCurrentCommandList.Add(command);
        }
      }
    }
    else if (commandName == "ACTIVATE")
    {
      for (int i = 0; i < mRegisteredCommandList.Count; ++i)
      {
        RobotCommand command = mRegisteredCommandList[i];
        if (command.GetComponent<CommandActivate>() != null)
        {
          mCurrentCommandList.Add(command);
        }
      }
    }
    else if (commandName == "JUMP")
    {
      for (int i = 0; i < mRegisteredCommandList.Count; ++i)
      {
        RobotCommand command = mRegisteredCommandList[i];
        if (command.GetComponent<CommandJump>() != null)
        {
          mCurrentCommandList.Add(command);
        }
      }
    }
  }

  public override void BeginTutorial()
  {
    base.BeginTutorial();
    // Unregistering before registering leaves exactly one subscription per queue. This also covers
    // the case where a previous success removed it.
    mCommandsInQueue.Clear();
    for (int i = 0; i < mGameMaster.CommandQueueList.Count; ++i)
    {
      mGameMaster.CommandQueueList[i].UnregisterCommandAddedListener(this.CheckCommandQueues);
      mGameMaster.CommandQueueList[i].RegisterCommandAddedListener(this.CheckCommandQueues);
    }
  }
  
  void CheckCommandQueues(RobotCommand command)
  {
    // Commands added before BeginTutorial, or after a success, are not collected.
    if (mActivated == false)
    {
      return;
    }

    mCommandsInQueue.Add(command);

    // No comparison is made until at least as many commands have been collected as the sequence
    // expects.
    if (mCommandsInQueue.Count < this.mCurrentCommandList.Count)
    {
      Debug.LogWarning("Verification failed, there are not even enough commands in the command queue");
      return;
    }

    // Entries are compared by object name, position by position. A mismatch discards everything
    // collected, including the command just added. Example: expected [forward, turn left], added
    // forward then turn right; index 1 differs, so the player starts again from nothing. An empty
    // expected list matches on the first added command.
    bool sequencesMatch = true;
    for (int i = 0; i < this.mCurrentCommandList.Count; ++i)
    {
      if (this.mCommandsInQueue[i].name != this.mCurrentCommandList[i].name)
      {
        sequencesMatch = false;
        this.mCommandsInQueue.Clear();
        break;
      }
    }

    if (sequencesMatch)
    {
      this.EndTutorial();
      // This is cleared only after EndTutorial, because EndTutorial notifies finish listeners only
      // while the step is active.
      mActivated = false;
      if (mGameMaster != null)
      {
        for (int i = 0; i < mGameMaster.CommandQueueList.Count; ++i)
        {
          CommandQueue queue = mGameMaster.CommandQueueList[i];
          queue.UnregisterCommandAddedListener(this.CheckCommandQueues);
        }
      }
    }
  }
}
