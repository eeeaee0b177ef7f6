/*
 * Highlights a source command while a linked command plays, and clears the highlight when that
 * command finishes or when all commands stop. SetMyCommand subscribes to the linked command's
 * played and finished events, Start subscribes to the game master's stopped event, and OnDestroy
 * removes these subscriptions. On reset, a cursor object, if set, is moved to a fixed far
 * position.
 */
using UnityEngine;

public class FunctionCommandLinker : MonoBehaviour {

	[SerializeField]
	private RobotCommand mSourceCommand;
	[SerializeField]
	private RobotCommand mMyCommand;
	[SerializeField]
	private GameObject mCursorObject;

	public RobotCommand SourceCommand
	{
		get { return mSourceCommand; }
	}

	// Use this for initialization
	void Start () {
		// Without the game master instance the stopped event is never subscribed, so only the
		// linked command's finished event clears the highlight.
		if (CompubotGameMaster.instance == null)
		{
			Debug.LogError("Trying to access compubot game master instance when its not set");
			return;
		}

		CompubotGameMaster.instance.RegisterCommandsStoppedListener(ResetLink);
	}

	void OnDestroy()
	{
		if (CompubotGameMaster.instance != null)
		{
			CompubotGameMaster.instance.UnregisterCommandsStoppedListener(ResetLink);
		}

		if (mMyCommand != null)
		{
			mMyCommand.UnregisterCommandPlayedListener(LinkToNewCommand);
			mMyCommand.UnregisterCommandFinishedListener(ResetLink);
		}
	}

	public void SetSourceCommand(RobotCommand sourceCommand)
	{
		mSourceCommand = sourceCommand;
	}

	public void SetMyCommand(RobotCommand command)
	{
		mMyCommand = command;
		// This is where the linked command's events get subscribed; until it is called, playing
		// that command does not highlight the source.
		mMyCommand.RegisterCommandPlayedListener(LinkToNewCommand);
		mMyCommand.RegisterCommandFinishedListener(ResetLink);
	}

	public void SetCursorObject(GameObject gameObject)
	{
		mCursorObject = gameObject;
	}

	private void LinkToNewCommand(RobotCommand command)
	{
		if (mSourceCommand != null)
		{
			mSourceCommand.TurnHighlightOn(true, true);
		}

		if (mCursorObject == null)
		{
			return;
		}
	}

	private void ResetLink()
	{
		if (mSourceCommand != null)
		{
			mSourceCommand.TurnHighlightOn(false, false);
		}

		if (mCursorObject == null)
		{
			return;
		}

		// The cursor is moved to y 2000 rather than deactivated.
		mCursorObject.transform.position = new Vector3(0, 2000, 0);
	}
}
