/*
 * Rotates the player 90 degrees about the vertical axis, left or right according to the serialized
 * flag. Awake turns the flag into the command type, and PlayCommand fixes the duration at one
 * before handing over to the base playback. The coroutine then lerps the Euler angles from start
 * to target and snaps to the target at the end.
 */
using System.Collections;
using UnityEngine;

public class CommandTurn : RobotCommand
{
    public CommandTurn()
    {
    }

    [SerializeField]
    private bool turnLeft = false;

    public bool TurnLeft
    {
        get { return turnLeft; }
        set { turnLeft = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        // The command type comes from the flag's value at Awake; the coroutine reads the flag
        // again each time it runs.
        if (turnLeft)
        {
            mCommandType = Commands.Names.TURN_LEFT;
        }
        else
        {
            mCommandType = Commands.Names.TURN_RIGHT;
        }
    }

    public override void PlayCommand(CompubotPlayer targetPlayer)
    {
        // Overwritten on every play, so any other duration value never reaches a turn.
        mDuration = 1;
        base.PlayCommand(targetPlayer);
    }


    protected override IEnumerator PlayCommandCoroutine(CompubotPlayer targetPlayer)
    {
        float timer = 0;
        CompubotPlayer player = targetPlayer;
        if (player != null)
        {
            Vector3 originalEuler = player.transform.eulerAngles;
            Vector3 targetEuler = player.transform.eulerAngles;

            if (turnLeft)
            {
                // Left subtracts 90 from Y; for example, a player at Y 0 lerps from 0 to -90.
                targetEuler -= new Vector3(0, 90, 0);
                player.PalAnimator.PlayTurnLeftAnimation();
            }
            else
            {
                targetEuler += new Vector3(0, 90, 0);
                player.PalAnimator.PlayTurnRightAnimation();
            }

            // The loop stops early when commands stop playing.
            while (timer < mDuration && CompubotGameMaster.instance.IsPlayingCommands)
            {
                //////////// TIME RATIO SETTING
                timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();
                Vector3 lerpVector = Vector3.Lerp(originalEuler, targetEuler, timer / mDuration);

                player.transform.eulerAngles = lerpVector;
                yield return new WaitForEndOfFrame();
            }

            // The target rotation is applied even if playback stopped mid-turn, so the player
            // always ends square to the grid.
            player.transform.eulerAngles = targetEuler;
        }

        yield return null;
    }

}
