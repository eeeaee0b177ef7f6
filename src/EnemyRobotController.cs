/*
 * Turns a serialized list of command names into command components on this object. It queues them
 * on the enemy robot in list order during Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyRobotController : MonoBehaviour 
{
    [SerializeField]
    private EnemyRobot mEnemyRobot;

    [SerializeField]
    private List<Commands.Names> mCommandList;

    /// <summary>
    /// Runs in Awake, so the queue is filled before any component's Start.
    /// </summary>
    void Awake()
    {
        if (mEnemyRobot == null)
        {
            Debug.LogError("Enemy Robot is not set.");
        }

        foreach(Commands.Names commandName in mCommandList)
        {
            // Names with no matching branch leave newCommand null and are skipped.
            RobotCommand newCommand = null;
            if(commandName == Commands.Names.MOVE_FORWARD)
            {
                newCommand = gameObject.AddComponent<CommandForward>();
            }
            else if (commandName == Commands.Names.TURN_LEFT)
            {
                // Both turns use CommandTurn and differ only in the TurnLeft flag.
                CommandTurn newTurnCommand = gameObject.AddComponent<CommandTurn>();
                newTurnCommand.TurnLeft = true;
                newCommand = newTurnCommand;
            }
            else if (commandName == Commands.Names.TURN_RIGHT)
            {
                CommandTurn newTurnCommand = gameObject.AddComponent<CommandTurn>();
                newTurnCommand.TurnLeft = false;
                newCommand = newTurnCommand;
            }
            else if (commandName == Commands.Names.ACTIVATE)
            {
                newCommand = gameObject.AddComponent<CommandActivate>();
            }
            else if (commandName == Commands.Names.JUMP)
            {
                newCommand = gameObject.AddComponent<CommandJump>();
            }

            // Duplicate names add separate components, so the same command can run several times.
            if(newCommand != null)
            {
                mEnemyRobot.CommandQueue.CommandsToRunList.Add(newCommand);
            }
        }
    }	
}
