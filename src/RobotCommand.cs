/*
 * Represents one command of a robot's program. PlayCommand raises commandPlayed, runs the
 * command's coroutine on the game master's MonoBehaviour, and raises commandFinished for its
 * listeners when that coroutine ends. The base command only waits mDuration in scaled game time,
 * ending early once the game master stops playing commands; subclasses override
 * PlayCommandCoroutine to act. The command's Image shows either the original or the highlight
 * sprite, and which pair it uses depends on the memory panel holding it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RobotCommand : MonoBehaviour
{
    #region Member Variables

    [SerializeField]
    protected float mDuration = 1f;

    /// <summary>
    /// Taken from the Image's sprite on the first lookup when left unset.
    /// </summary>
    [SerializeField]
    private Sprite mOriginalSprite;
    [SerializeField]
    private Sprite mHighlightSprite;

    // Sprites per memory panel the command sits in: 0 = main memory, 1 and 2 = functions
    [SerializeField]
    private List<Sprite> mFunctionNumberSprites = new List<Sprite>();
    [SerializeField]
    private List<Sprite> mFunctionNumberHighlightSprites = new List<Sprite>();

    [HideInInspector]
    public CompubotPlayer mTargetPlayer;

    /// <summary>
    /// Not assigned in this class; left alone, it reads MOVE_FORWARD, the enum's first value.
    /// </summary>
    protected Commands.Names mCommandType;
    protected CommandQueue mMyParentCommandQueue;

    protected static List<RobotCommand> mMasterList = new List<RobotCommand>();

    private Image mImage;
    private bool mIsHighlighted;

    /// <summary>
    /// The dispatch methods check for null because an event with no listeners is null.
    /// </summary>
    protected event System.Action commandFinished;
    protected event System.Action<RobotCommand> commandPlayed;
    protected event System.Action<RobotCommand, bool> commandClicked;

    #endregion

    #region Properties

    public Commands.Names CommandType
    {
        get { return mCommandType; }
    }

    public CommandQueue MyParentCommandQueue
    {
        get { return mMyParentCommandQueue; }
    }

    public Sprite OriginalSprite
    {
        get { return mOriginalSprite; }
        set
        {
            mOriginalSprite = value;
            RefreshSprite();
        }
    }

    public Sprite HighlightSprite
    {
        set
        {
            mHighlightSprite = value;
            RefreshSprite();
        }
    }

    // The game master of the running level (also for commands added at run time)
    protected CompubotGameMaster mGameMaster
    {
        get { return CompubotGameMaster.instance; }
    }

    #endregion

    #region Functions

    protected virtual void Awake()
    {
        // Caches the Image early so that mOriginalSprite is captured before any sprite swap.
        GetImage();
    }

    public virtual void PlayCommand(CompubotPlayer targetPlayer)
    {
        DispatchCommandPlayed(this);
        // The coroutine is tied to the game master, not to this command's GameObject.
        mGameMaster.StartCoroutine(PlayAndFinishCoroutine(PlayCommandCoroutine(targetPlayer)));
    }

    // A frozen robot does not move: the command only takes its time
    public virtual void PlayFrozenCommand(CompubotPlayer targetPlayer)
    {
        DispatchCommandPlayed(this);
        // commandPlayed and commandFinished still fire, so listeners see a normal run.
        mGameMaster.StartCoroutine(PlayAndFinishCoroutine(WaitDurationCoroutine()));
    }

    protected virtual IEnumerator PlayCommandCoroutine(CompubotPlayer targetPlayer)
    {
        // Returns the wait without starting it; PlayAndFinishCoroutine is what runs it.
        return WaitDurationCoroutine();
    }

    private IEnumerator PlayAndFinishCoroutine(IEnumerator commandCoroutine)
    {
        // Yielding an IEnumerator makes Unity run it to its end before the finish event fires.
        yield return commandCoroutine;
        DispatchCommandFinished();
    }

    private IEnumerator WaitDurationCoroutine()
    {
        float timer = 0f;
        // Leaves early when the game master stops playing commands, and commandFinished still
        // fires afterwards.
        while (timer < mDuration && CompubotGameMaster.instance.IsPlayingCommands)
        {
            timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();
            // Advances one step per frame, taken after rendering.
            yield return new WaitForEndOfFrame();
        }
    }

    public void SetParentCommandQueue(CommandQueue commandQueue)
    {
        mMyParentCommandQueue = commandQueue;
    }

    // isExecuting: true when a run or a tutorial highlights the command, false for a touch
    public void TurnHighlightOn(bool on, bool isExecuting)
    {
        // Only the flag and the sprite change here.
        mIsHighlighted = on;
        RefreshSprite();
    }

    public void ChangeSpriteOnFunctionNumber(int functionNumber)
    {
        // An index outside a list's range, or a null entry, leaves that sprite as it was. For
        // example, 2 with two entries changes nothing.
        if (functionNumber >= 0 && functionNumber < mFunctionNumberSprites.Count && mFunctionNumberSprites[functionNumber] != null)
        {
            mOriginalSprite = mFunctionNumberSprites[functionNumber];
        }
        if (functionNumber >= 0 && functionNumber < mFunctionNumberHighlightSprites.Count && mFunctionNumberHighlightSprites[functionNumber] != null)
        {
            mHighlightSprite = mFunctionNumberHighlightSprites[functionNumber];
        }
        RefreshSprite();
    }

    private Image GetImage()
    {
        // Retried on each call while no Image is found, and RefreshSprite then does nothing.
        if (mImage == null)
        {
            mImage = GetComponent<Image>();
            if (mImage != null && mOriginalSprite == null)
            {
                mOriginalSprite = mImage.sprite;
            }
        }
        return mImage;
    }

    private void RefreshSprite()
    {
        Image image = GetImage();
        if (image == null)
        {
            return;
        }

        // The highlight wins only when one is set. Otherwise the original shows, and with neither
        // set the Image keeps its current sprite.
        if (mIsHighlighted && mHighlightSprite != null)
        {
            image.sprite = mHighlightSprite;
        }
        else if (mOriginalSprite != null)
        {
            image.sprite = mOriginalSprite;
        }
    }

    #endregion

    #region Event Dispatchers

    // Command Finished
    public void RegisterCommandFinishedListener(System.Action listener)
    {
        commandFinished += listener;
    }
    public void UnregisterCommandFinishedListener(System.Action listener)
    {
        commandFinished -= listener;
    }
    protected void DispatchCommandFinished()
    {
        // Listeners run in the order they registered.
        if (commandFinished != null)
            commandFinished();
    }

    // Command Played
    public void RegisterCommandPlayedListener(System.Action<RobotCommand> listener)
    {
        commandPlayed += listener;
    }
    public void UnregisterCommandPlayedListener(System.Action<RobotCommand> listener)
    {
        commandPlayed -= listener;
    }
    protected void DispatchCommandPlayed(RobotCommand command)
    {
        if (commandPlayed != null)
            commandPlayed(command);
    }

    // Command Clicked
    public void UnregisterCommandClickedListener(System.Action<RobotCommand, bool> listener)
    {
        commandClicked -= listener;
    }

    #endregion
}
