/*
 * Robot command that plays the activate animation, waits out its duration, then triggers
 * activation at the player's grid position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Commands;

public class CommandActivate : RobotCommand
{
    private const float distanceForward = 1f;

    protected override void Awake()
    {
        base.Awake();
        mCommandType = Names.ACTIVATE;
    }

    public override void PlayCommand(CompubotPlayer targetPlayer)
    {
        base.PlayCommand(targetPlayer);
    }

    protected override IEnumerator PlayCommandCoroutine(CompubotPlayer targetPlayer)
    {
        float timer = 0f;

        CompubotPlayer player = targetPlayer;

        if (player != null)
        {
            player.PalAnimator.PlayActivateAnimation();
            // The wait uses game time scaled by the time manager's ratio and ends early if command
            // playback stops; Activate is still called afterwards in either case.
            while (timer < mDuration && CompubotGameMaster.instance.IsPlayingCommands)
            {
                timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();
                yield return new WaitForEndOfFrame();
            }


            CompubotGameMaster.instance.Activate(player.mCurrentPosition);
        }
        yield return null;
    }
}
