/*
 * Moves a player one tile forward as a timed robot command, either walking on the level or jumping
 * down to a lower block. Before playback, RequestBlockLanding can register this command with the
 * block ahead, so that PlayCommandCoroutine refuses the move when that block's CheckRequests
 * fails. The coroutine first checks with the game master and updates the player's grid position at
 * once. It then animates the transform by interpolation over scaled game time and, partway
 * through, highlights the block column beneath the new position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Commands;



public class CommandForward : RobotCommand
{
    private const float distanceForward = 1f;
    /// <summary>
    /// Block found by RequestBlockLanding; while set, the move also requires its CheckRequests to
    /// pass.
    /// </summary>
    private LevelBlock mTargetBlock = null;

    /// <summary>
    /// When false, moving never highlights the block column at the destination.
    /// </summary>
    [SerializeField]
    private bool mActivateGlowOnBlocks = true;

    protected override void Awake()
    {
        base.Awake();
        mCommandType = Names.MOVE_FORWARD;
    }

    static List<CommandForward> mOtherCommandForwards = new List<CommandForward>();

    protected override IEnumerator PlayCommandCoroutine(CompubotPlayer targetPlayer)
    {
        float timer = 0f;

        CompubotGameMaster gameMaster = CompubotGameMaster.instance;

        if (targetPlayer != null)
        {
            float tileWidth = gameMaster.LevelGrid.tileWidth;
            float tileHeight = gameMaster.LevelGrid.tileHeight;
            float tileDepth = gameMaster.LevelGrid.tileDepth;

            Vector3 originalPosition = targetPlayer.transform.localPosition;
            Vector3 targetPosition = targetPlayer.transform.forward * distanceForward + targetPlayer.transform.localPosition;
            bool jumpingDown = false;
            // A blocked move keeps the target at the starting position, so the timed walk loop
            // below still runs for the full duration but leaves the player in place, idling.
            if (!gameMaster.CanMoveCharacterForward(targetPlayer.transform.forward, targetPlayer.mCurrentPosition, true) ||
                (mTargetBlock != null && mTargetBlock.CheckRequests() == false))
            {
                Debug.Log("Cannot proceed: " + targetPosition);
                targetPosition = originalPosition;
                targetPlayer.PalAnimator.PlayIdleAnimation();
            }
            else
            {
                // The game master returns the step in grid units, which are scaled per axis by
                // tile size into local space; a negative vertical step means the next block is
                // lower and selects the jump animation.
                Vector3 realWorldVector = gameMaster.FindWalkableDirection(targetPlayer.mCurrentPosition + (targetPlayer.transform.forward * distanceForward), true);
                // The grid position is committed before animating, so the highlights later in this
                // method read the destination cell.
                targetPlayer.mCurrentPosition = gameMaster.FindCharacterMoveForwardPositionVector(targetPlayer.transform.forward, targetPlayer.mCurrentPosition, true);

                realWorldVector = new Vector3(realWorldVector.x * tileWidth, realWorldVector.y * tileHeight, realWorldVector.z * tileDepth);
                targetPosition += realWorldVector;

                if (targetPlayer.PalAnimator != null)
                {
                    if(realWorldVector.y < 0)
                    {
                        targetPlayer.PalAnimator.PlayJumpAnimation();
                        jumpingDown = true;
                    }
                    else
                    {
                        targetPlayer.PalAnimator.PlayWalkAnimation();
                    }
                }
            }

            mMasterList.Clear();

            bool activatedBlockChange = false;
            // Jump down: wait 0.4 seconds, then move toward a point 0.4 units below the target
            // over the remaining duration; a 1-second command moves for 1 − 0.4 − 0.2 = 0.4
            // seconds. The RoboMouse skips both the offset and the extra 0.2 seconds.
            if (jumpingDown)
            {
                Vector3 modPos = new Vector3(0f,0.4f, 0f);
                float delay = 0.4f;
                float delayTimer = 0f;
                float extraTime = 0.2f;

                if (Managers.SelectedRobot.IsUsingRoboMouse)
                {
                    modPos = new Vector3(0f, 0f, 0f);
                    extraTime = 0f;
                }

                float newDuration = mDuration - delay - extraTime;

                // The column highlight runs on its own timer, 0.6 seconds in, independent of the
                // movement loop.
                StartCoroutine(DelayedBlockHighlight(targetPlayer, 0.6f));

                while (delayTimer < delay && gameMaster.IsPlayingCommands && !gameMaster.GameDelayed)
                {
                    delayTimer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

                    // The movement loop runs inside the final pass of the delay loop, once the
                    // delay timer has passed 0.4.
                    if (delay < delayTimer)
                    {
                        while (timer < newDuration && gameMaster.IsPlayingCommands)
                        {
                            timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

                            Vector3 lerpVector = Vector3.Lerp(originalPosition, targetPosition- modPos, timer / newDuration);
                            targetPlayer.transform.localPosition = lerpVector;
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    yield return new WaitForEndOfFrame();
                   
                }
                

                targetPlayer.PalAnimator.PlayIdleAnimation();

               

                // Snaps to the exact destination only if playback is still running; stopped
                // playback leaves the player where the interpolation left it.
                if (gameMaster.IsPlayingCommands)
                {
                    targetPlayer.transform.localPosition = targetPosition;
                }

                // Except for the RoboMouse, the landing ends with a 0.15-second rise from 0.4
                // units below the target back up to it.
                if (!Managers.SelectedRobot.IsUsingRoboMouse)
                {
                    timer = 0f;
                    while (timer < 0.15f && CompubotGameMaster.instance.IsPlayingCommands && !gameMaster.GameDelayed)
                    {
                        timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

                        Vector3 lerpVector = Vector3.Lerp(targetPosition - new Vector3(0f, 0.4f, 0f), targetPosition, timer / 0.15f);
                        targetPlayer.transform.localPosition = lerpVector;
                        yield return new WaitForEndOfFrame();
                    }
                }

            }
            else
            {
                while (timer < mDuration && gameMaster.IsPlayingCommands && !gameMaster.GameDelayed)
                {
                    timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

                    // Highlights the destination column once, on the first frame after 0.66
                    // seconds of scaled time.
                    if (timer > 0.66f & !activatedBlockChange)
                    {
                        activatedBlockChange = true;
                        if (mActivateGlowOnBlocks)
                        {
                            gameMaster.LevelGrid.HighlightLevelBlocksInColumn(targetPlayer.mCurrentPosition);
                        }
                    }
                    Vector3 lerpVector = Vector3.Lerp(originalPosition, targetPosition, timer / mDuration);
                    targetPlayer.transform.localPosition = lerpVector;
                    yield return new WaitForEndOfFrame();
                }
            }

            // Final snap so the player ends exactly on the tile despite frame-step timing.
            if (gameMaster.IsPlayingCommands)
            {
                targetPlayer.transform.localPosition = targetPosition;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Only used to request a block landing for block timing.
    /// Set up target block in order to check if any other commands are requesting the same tile for movment.
    /// Request the tile for a landing
    /// </summary>
    public void RequestBlockLanding(CompubotPlayer targetPlayer)
    {
        // Rounds the facing to a unit axis so the lookup hits an adjacent grid cell, then
        // registers this command with that block; the block's CheckRequests result later decides
        // whether the move may proceed.
        Vector3 forward = VectorUnitConverter(targetPlayer.transform.forward);
        mTargetBlock = mGameMaster.LevelGrid.GetLevelBlockFromPosition(targetPlayer.mCurrentPosition + (forward * distanceForward));

        if (mTargetBlock != null)
        {
            mTargetBlock.RequestLand(this);
        }
    }

    /// <summary>
    /// Snaps each component to -1, 0 or 1 using a 0.75 threshold: a facing of (0.98, 0.05, -0.2)
    /// becomes (1, 0, 0). A facing with no component beyond 0.75, such as a 45-degree diagonal at
    /// about 0.71 on two axes, becomes (0, 0, 0).
    /// </summary>
    private Vector3 VectorUnitConverter(Vector3 vector)
    {
        float X = vector.x;
        float Y = vector.y;
        float Z = vector.z;

        float range = .75f;

        if(X > range)
        {
            X = 1;
        }
        else if(X < -range)
        {
            X = -1;
        }
        else
        {
            X = 0;
        }

        if(Y > range)
        {
            Y = 1;
        }
        else if( Y < -range)
        {
            Y = -1;
        }
        else
        {
            Y = 0;
        }

        if(Z > .75f)
        {
            Z = 1;
        }
        else if( Z < -.75f)
        {
            Z = -1;
        }
        else
        {
            Z = 0;
        }

        return new Vector3(X, Y, Z);
    }

    /// <summary>
    /// Waits through the time manager before highlighting the column under the player's grid
    /// position, which by then holds the destination.
    /// </summary>
    private IEnumerator DelayedBlockHighlight(CompubotPlayer targetPlayer, float time)
    {
        yield return Managers.TimeManager.WaitForTime(time);
        if (mActivateGlowOnBlocks)
        {
            CompubotGameMaster.instance.LevelGrid.HighlightLevelBlocksInColumn(targetPlayer.mCurrentPosition);
        }
    }

}
