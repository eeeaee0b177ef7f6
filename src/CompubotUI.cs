/*
 * Holds references to the in-game programming panels, the play button and the command buttons.
 * When the game master reports a win, it disables a chosen set of buttons. ReplaceSprites reskins
 * all of these from the current level's environment settings: start and stop sprites go to the
 * play button, and original and highlight sprites go to each command.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CompubotUI : MonoBehaviour
{
    [SerializeField]
    private Image mMainMemoryPanelImage;

    [SerializeField]
    private Image mFunctionPanel1Image;

    [SerializeField]
    private Image mFunctionPanel2Image;

    [SerializeField]
    private ControlCommand mPlayButton;

    [SerializeField]
    private RobotCommand mMoveForwardCommand;

    [SerializeField]
    private RobotCommand mTurnRightCommand;

    [SerializeField]
    private RobotCommand mTurnLeftCommand;

    [SerializeField]
    private RobotCommand mActivateCommand;

    [SerializeField]
    private RobotCommand mJumpCommand;

    [SerializeField]
    private RobotCommand mFunction1Command;

    [SerializeField]
    private RobotCommand mFunction2Command;

    [SerializeField]
    private Transform mCommandPriorityTransform;

	/// <summary>
	/// Buttons listed here are disabled on the win callback, and null entries are skipped.
	/// </summary>
	[SerializeField]
	private List<Button> mButtonsToDisableOnVictory;

    public Transform CommandPriorityTransform
    {
        get
        {
            return mCommandPriorityTransform;
        }
    }

	private void Start()
	{
		// Subscribes only when the game master singleton exists. OnDestroy unsubscribes under the
		// same check so the game master does not keep a delegate into a destroyed UI.
		if (CompubotGameMaster.instance != null)
		{
			CompubotGameMaster.instance.RegisterWinConditionListener (OnGameFinish);
		}
	}

	private void OnDestroy()
	{
		if (CompubotGameMaster.instance != null)
		{
			CompubotGameMaster.instance.UnregisterWinConditionListener (OnGameFinish);
		}
	}

    void ReplaceSprites()
    {
        // Without environment settings nothing changes, and the UI keeps its serialized sprites.
        LevelEnvironmentSettingsScriptableObject levelSettings = Managers.LevelManager.GetCurrentEnvironmentSettings();
        if (levelSettings == null)
        {
            Debug.LogWarning("Could not find level settings, UI sprites will not be replaced");
            return;
        }

        // The main panel, the play button and the five base commands are assigned without null
        // checks, so they must be set. The two function panels and the two function commands are
        // optional.
        mMainMemoryPanelImage.sprite = levelSettings.InGameUISprites.mainMemoryPanelSprite;

        if(mFunctionPanel1Image != null)
        {
            mFunctionPanel1Image.sprite = levelSettings.InGameUISprites.function1PanelSprite;
        }

        if (mFunctionPanel2Image != null)
        {
            mFunctionPanel2Image.sprite = levelSettings.InGameUISprites.function2PanelSprite;
        }

        // Only the stored sprites change here. The shown image updates the next time
        // ControlCommand swaps between start and stop.
        mPlayButton.ChangeStartSprite(levelSettings.InGameUISprites.playButtonSpriteStart);
        mPlayButton.ChangeStopSprite(levelSettings.InGameUISprites.playButtonSpriteStop);

        mMoveForwardCommand.OriginalSprite = levelSettings.InGameUISprites.forwardSprite;
        mMoveForwardCommand.HighlightSprite = levelSettings.InGameUISprites.forwardSpriteHighlight;

        mTurnRightCommand.OriginalSprite = levelSettings.InGameUISprites.turnRightSprite;
        mTurnRightCommand.HighlightSprite = levelSettings.InGameUISprites.turnRightSpriteHighlight;

        mTurnLeftCommand.OriginalSprite = levelSettings.InGameUISprites.turnLeftSprite;
        mTurnLeftCommand.HighlightSprite = levelSettings.InGameUISprites.turnLeftSpriteHighlight;

        mActivateCommand.OriginalSprite = levelSettings.InGameUISprites.activateSprite;
        mActivateCommand.HighlightSprite = levelSettings.InGameUISprites.activateSpriteHighlight;

        mJumpCommand.OriginalSprite = levelSettings.InGameUISprites.jumpSprite;
        mJumpCommand.HighlightSprite = levelSettings.InGameUISprites.jumpSpriteHighlight;

        if (mFunction1Command != null)
        {
            mFunction1Command.OriginalSprite = levelSettings.InGameUISprites.function1Sprite;
            mFunction1Command.HighlightSprite = levelSettings.InGameUISprites.function1SpriteHighlight;
        }

        if (mFunction2Command != null)
        {
            mFunction2Command.OriginalSprite = levelSettings.InGameUISprites.function2Sprite;
            mFunction2Command.HighlightSprite = levelSettings.InGameUISprites.function2SpriteHighlight;
        }
    }

	private void OnGameFinish()
	{
		// Buttons are disabled through the component's enabled flag, so they stay visible but no
		// longer respond to clicks.
		foreach (Button button in mButtonsToDisableOnVictory)
		{
			if (button != null)
			{
				button.enabled = false;
			}
		}
	}
}
