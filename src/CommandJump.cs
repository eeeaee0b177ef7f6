/*
 * Moves the player one tile forward and one tile up as an animated command. The coroutine builds
 * the landing point from the player's forward and up vectors scaled by the grid's tile size. It
 * then asks the game master whether the move is allowed, and on success also advances the player's
 * logical grid position; otherwise the target is the start point. The motion has a main lerp to a
 * point slightly below the target and a short rise onto it, and robo-mouse mode collapses both
 * into one plain lerp. RequestBlockLanding separately finds the block at the landing cell and
 * registers with it, and that block can later veto the jump.
 */
using System.Collections;
using UnityEngine;

public class CommandJump : RobotCommand
{
    /// <summary>
    /// When true, a successful jump asks the level grid to highlight the blocks in the column that
    /// was landed on.
    /// </summary>
    [SerializeField]
    private bool mActivateGlowOnBlocks = true;

    public CommandJump()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        mCommandType = Commands.Names.JUMP;
    }

    /// <summary>
    /// One tile, used both for the world target and for the grid position update.
    /// </summary>
    private const float distanceForward = 1;
    /// <summary>
    /// Set by RequestBlockLanding and kept until its next call; when non-null, its CheckRequests
    /// result can cancel the jump.
    /// </summary>
    private LevelBlock mTargetBlock;

    public override void PlayCommand(CompubotPlayer targetPlayer)
    {
        base.PlayCommand(targetPlayer);
    }

    protected override IEnumerator PlayCommandCoroutine(CompubotPlayer targetPlayer)
    {
        float timer = 0;
        CompubotGameMaster gameMaster = CompubotGameMaster.instance;

        if (targetPlayer != null)
        {
            Vector3 originalPosition = targetPlayer.transform.localPosition;

            float tileWidth = CompubotGameMaster.instance.LevelGrid.tileWidth;
            float tileHeight = CompubotGameMaster.instance.LevelGrid.tileHeight;
            float tileDepth = CompubotGameMaster.instance.LevelGrid.tileDepth;

            // Tile-step direction, scaled per axis by tile size and then offset from the current
            // local position; for example, facing +Z with tiles 2 wide, 1 high and 2 deep gives
            // (0,1,1), scaled to (0,1,2).
            Vector3 targetPosition = (targetPlayer.transform.forward * distanceForward) + targetPlayer.transform.up;
            targetPosition = new Vector3(targetPosition.x * tileWidth,
                targetPosition.y * tileHeight,
                targetPosition.z * tileDepth);
            targetPosition = targetPosition + targetPlayer.transform.localPosition;

            bool canChangeBlock = false;
            // A blocked move or a refusing target block keeps the player in place; the jump
            // animation still plays with the target equal to the start.
            if (!CompubotGameMaster.instance.CanMoveCharacterForward(targetPlayer.transform.forward + targetPlayer.transform.up, targetPlayer.mCurrentPosition, false) ||
                (mTargetBlock != null && !mTargetBlock.CheckRequests()))
            {
                Debug.Log("Cannot do jump: " + targetPosition);
                targetPosition = originalPosition;
            }
            else
            {
                targetPlayer.mCurrentPosition += (targetPlayer.transform.forward + targetPlayer.transform.up) * distanceForward;
                canChangeBlock = true;
            }

            targetPlayer.PalAnimator.PlayJumpAnimation();

            // After a successful jump, the main lerp ends 0.4 below the target and the second
            // phase rises the rest; a failed jump uses no offset.
            Vector3 modPos = new Vector3(0, 0, 0);
            float modTime = 0.25f;
            if (originalPosition != targetPosition)
            {
                modPos = new Vector3(0, 0.4f, 0);
            }

            // Robo-mouse mode removes the offset and the reserved 0.25, so the whole of mDuration
            // is one straight lerp and the rise phase is skipped.
            if (Managers.SelectedRobot.IsUsingRoboMouse)
            {
                modPos = new Vector3(0, 0, 0);
                modTime = 0;
            }

            // The main phase lasts mDuration minus 0.25 of scaled time, so an mDuration of 1 gives
            // 0.75; it ends early when commands stop playing or the game is delayed.
            while (timer < mDuration - modTime && CompubotGameMaster.instance.IsPlayingCommands && !gameMaster.GameDelayed)
            {
                //////////// TIME RATIO SETTING
                timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();
                // Vector3.Lerp clamps t to 0..1, so a timer that overshoots on the last frame
                // cannot move past the end point.
                Vector3 lerpVector = Vector3.Lerp(originalPosition, targetPosition - modPos, timer / (mDuration - modTime));
                targetPlayer.transform.localPosition = lerpVector;
                yield return new WaitForEndOfFrame();
            }
            targetPlayer.PalAnimator.PlayIdleAnimation(constantMood: false);


            // The highlight uses the grid position updated above, so it only follows a successful
            // jump.
            if (canChangeBlock && mActivateGlowOnBlocks)
            {
                gameMaster.LevelGrid.HighlightLevelBlocksInColumn(targetPlayer.mCurrentPosition);
            }

            if (!Managers.SelectedRobot.IsUsingRoboMouse)
            {
                timer = 0;

                // The rise phase takes 0.15 of scaled time and stops on the same conditions as the
                // main phase.
                while (timer < 0.15f &&  CompubotGameMaster.instance.IsPlayingCommands && !gameMaster.GameDelayed)
                { 

                    ////// TIME RATIO SETTING
                    timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();
                    Vector3 lerpVector = Vector3.Lerp(targetPosition - modPos, targetPosition, timer / (0.15f));
                    targetPlayer.transform.localPosition = lerpVector;
                    yield return new WaitForEndOfFrame();
                }

            }

            // The exact target is only applied if playback is still running; if it stopped
            // mid-jump, the player stays where the lerp left it.
            if (gameMaster.IsPlayingCommands)
            {
                targetPlayer.transform.localPosition = targetPosition;
            }
        }

        yield return null;
    }

    public void RequestBlockLanding(CompubotPlayer targetPlayer)
    {
        // Forward is snapped to whole axis steps so the block lookup uses tile offsets.
        Vector3 vectorConverted = VectorUnitConverter(targetPlayer.transform.forward);

        // For example, a player at grid (2,0,3) facing +X with up (0,1,0) looks up the block at
        // (3,1,3).
        mTargetBlock = mGameMaster.LevelGrid.GetLevelBlockFromPosition(targetPlayer.mCurrentPosition + (vectorConverted * distanceForward) + targetPlayer.transform.up);

        Debug.Log("Player: " + targetPlayer.name + "- CURPOS: " + targetPlayer.mCurrentPosition);
        Debug.Log("Player: " + targetPlayer.name + "- FORWARDA: " + targetPlayer.transform.forward);
        Debug.Log("Player: " + targetPlayer.name + "- FORWARDB: " + vectorConverted * distanceForward);
        Debug.Log("Player: " + targetPlayer.name + "- TRUTH: " + targetPlayer.mCurrentPosition + (vectorConverted * distanceForward));
        // With no block at that cell nothing is requested and mTargetBlock becomes null, so the
        // coroutine skips its veto check.
        if (mTargetBlock != null)
        {
            mTargetBlock.RequestLand(this);
        }
    }

    /// <summary>
    /// Each component above 0.75 becomes 1, below -0.75 becomes -1, and anything else becomes 0;
    /// for example, (0.99, 0.01, -0.1) gives (1,0,0), and a diagonal (0.7,0,0.7) gives (0,0,0).
    /// </summary>
    private Vector3 VectorUnitConverter(Vector3 vector)
    {
        float x = vector.x;
        float y = vector.y;
        float z = vector.z;

        float threshold = .75f;

        if (x > threshold)
        {
            x = 1;
        }
        else if (x < -threshold)
        {
            x = -1;
        }
        else
        {
            x = 0;
        }

        if (y > threshold)
        {
            y = 1;
        }
        else if (y < -threshold)
        {
            y = -1;
        }
        else
        {
            y = 0;
        }

        if (z > threshold)
        {
            z = 1;
        }
        else if (z < -threshold)
        {
            z = -1;
        }
        else
        {
            z = 0;
        }

        return new Vector3(x, y, z);

    }

}
