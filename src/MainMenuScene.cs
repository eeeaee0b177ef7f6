/*
 * Drives the main menu scene. On load it plays music, applies the current robot's parts, runs an
 * intro, then either shows the main buttons or, when opened with tutorial data, goes straight into
 * robot creation. Public handlers switch between home, creation, QR scanning and the robot or
 * RoboMouse character. Timed transitions clear mCanPerformAction while their coroutine runs, so
 * the other handlers return early. The PlayerPrefs key "CreationTutorial" marks the creation
 * tutorial as seen; while it is absent, a prompt is offered and the robot character is forced
 * before creation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityLib;

public class MainMenuScene : UnityLib.SceneViewController {

	[SerializeField] private RobotCreationManager mRobotCreationManager;
	[SerializeField] private Transform mCreationHUD;
	[SerializeField] private RobotPartReplacer mCurrentCharacter;

	[SerializeField] private GameObject mRoboMouse;
	[SerializeField] private GameObject mRoboMouseIcon;
	[SerializeField] private GameObject mRobotIcon;

	[SerializeField] private BaseActionHolder mStartAction;
	[SerializeField] private BaseActionHolder mRaiseCharacterAction;
	[SerializeField] private BaseActionHolder mLowerCharacterAction;
	[SerializeField] private BaseActionHolder mHomeHUDAction;
	[SerializeField] private BaseActionHolder mCreationHUDAction;

	[SerializeField] private GameObject mQRObject;
	[SerializeField] private RobotQRCodeScanner mQRScanner;
	[SerializeField] private GameObject mCameraObject;

	[SerializeField] private GameObject mMainButtons;

	[SerializeField] private MenuTutorial mMainTutorial;
	/// <summary>
	/// Set by PreLoad once it has started TutorialStart; Start then skips RegularStart so the two
	/// intro coroutines never both run.
	/// </summary>
	bool mLoadedWithTutorial = false;

	[SerializeField] private GameObject mCreationPrompt;
	[SerializeField] private PlayAudioClipActionHolder mCreationPromptAudioAction;

	[SerializeField] private PlayAudioClipActionHolder mClickAudio;

	[SerializeField] private GameObject mExtraIntroEffects;

	[SerializeField] private PlayAudioClipActionHolder mMainMenuMusic;

	/// <summary>
	/// Static, so it persists across reloads of this scene in one run: only the first SharedStart
	/// shows the extra intro effects and waits 3 extra seconds.
	/// </summary>
	static bool mHasStartedSceneBefore = false;

	/// <summary>
	/// Gate for the public handlers: cleared at the start of each transition coroutine and set
	/// again at its end. ActivateQRObject checks it but never clears it.
	/// </summary>
	bool mCanPerformAction = true;

	/// <summary>
	/// Only logs missing references and lets execution continue; the other serialized fields are
	/// not checked here.
	/// </summary>
	void VerifySerialization()
	{
		if( mRobotCreationManager == null )
		{
			Debugger.LogError("Robot Creation Manager is not set");
		}

		if( mCreationHUD == null )
		{
			Debugger.LogError("Creation HUD is not set");
		}

		if( mCurrentCharacter == null )
		{
			Debugger.LogError("Current Robot Character is not set");
		}

		if( mRoboMouse == null )
		{
			Debugger.LogError("Robo Mouse Object is not set");
		}

		if( mRoboMouseIcon == null )
		{
			Debugger.LogError("Robo Mouse Icon is not set");
		}

		if( mRobotIcon == null )
		{
			Debugger.LogError("Robot Icon is not set");
		}
	}

	protected override void Awake()
	{
		base.Awake();

		VerifySerialization();
	}

	/// <summary>
	/// Data equal to the string "Tutorial" starts TutorialStart, unless the "CreationTutorial" key
	/// already exists, in which case Start runs the regular intro instead. Any other string only
	/// logs a warning, and non-string data is ignored.
	/// </summary>
	protected override void PreLoad(SceneConfig config, Action preLoadCompleteCallback)
	{
		base.PreLoad(config, preLoadCompleteCallback);

		if( config.Data != null && config.Data is string )
		{
			string dataString = config.Data as string;

			if( dataString == "Tutorial" )
			{
				if( PlayerPrefs.HasKey("CreationTutorial") )
				{
					return;
				}

				StartCoroutine(TutorialStart());
				mLoadedWithTutorial = true;
			}
			else
			{
				Debugger.LogWarning("String data sent was not tutorial");
			}
		}
	}

	/// <summary>
	/// Music starts on every load; the intro coroutine is started here only if PreLoad did not
	/// already start the tutorial one.
	/// </summary>
	protected override void Start () 
	{
		base.Start();

		mMainMenuMusic.ExecuteAction();

		if( mLoadedWithTutorial )
		{
			return;
		}

		StartCoroutine(RegularStart());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Stops the same clip that Start began playing.
		Managers.AudioSource.Stop(mMainMenuMusic.ClipToPlay);
	}

	/// <summary>
	/// SharedStart takes 3.25 s on the first visit in a run and 0.25 s afterwards; 1 s more is then
	/// waited before the buttons appear, so 4.25 s or 1.25 s in all.
	/// </summary>
	IEnumerator RegularStart()
	{
		yield return StartCoroutine(SharedStart());
		yield return new WaitForSeconds(1.0f);

		ShowMainMenuButtons(true);
	}

	/// <summary>
	/// Keeps the main buttons hidden and, 2 s after the shared intro, enters creation with
	/// askForPrompt false, so no prompt is shown.
	/// </summary>
	IEnumerator TutorialStart()
	{
		yield return StartCoroutine(SharedStart());

		ShowMainMenuButtons(false);
		yield return new WaitForSeconds(2.0f);

		SwitchToCreation(false);
	}

	/// <summary>
	/// Resets time to normal speed, hides the buttons, prompt and switch icons, and applies the
	/// current robot's saved parts. It then shows whichever of robot or RoboMouse is selected and
	/// plays the lower action.
	/// </summary>
	IEnumerator SharedStart()
	{
		Managers.TimeManager.SetTimeRatio(TimeManager.NormalSpeed, false, false);

		if( mStartAction != null )
		{
			mStartAction.ExecuteAction();
		}

		ShowMainMenuButtons(false);
		mCreationPrompt.gameObject.SetActive(false);
		mRobotIcon.gameObject.SetActive(false);
		mRoboMouseIcon.gameObject.SetActive(false);

		mCurrentCharacter.ReplacePartsFromText(Managers.RobotFileLoader.GetCurrentRobotData(), true);

		if( mHasStartedSceneBefore == false )
		{
			mExtraIntroEffects.SetActive(true);
			yield return new WaitForSeconds(3.0f);
			mHasStartedSceneBefore = true;
		}
		else
		{
			mExtraIntroEffects.SetActive(false);
		}
		yield return new WaitForSeconds(0.25f);

		if(Managers.SelectedRobot.IsUsingRoboMouse)
		{
			mCurrentCharacter.gameObject.SetActive(false);
			mRoboMouse.gameObject.SetActive(true);
		}
		else
		{
			mCurrentCharacter.gameObject.SetActive(true);
			mRoboMouse.gameObject.SetActive(false);
		}

		mLowerCharacterAction.ExecuteAction();
	}

	/// <summary>
	/// Ignored during a transition. Otherwise blocks other actions for waitTime seconds (default 2)
	/// while the home HUD action plays, then shows the main buttons.
	/// </summary>
	public void SwitchToHome(float waitTime = 2.0f)
	{
		if( mCanPerformAction == false )
		{
			return;
		}

		if( mClickAudio != null )
		{
			mClickAudio.ExecuteAction();
		}

		StartCoroutine(SwitchToHomeCoroutine(waitTime));
	}

	IEnumerator SwitchToHomeCoroutine(float waitTime)
	{
		mHomeHUDAction.ExecuteAction();

		mCanPerformAction = false;
		mQRObject.SetActive(false);
		mCameraObject.SetActive(true);
		mCreationHUD.gameObject.SetActive(false);
		mRobotIcon.gameObject.SetActive(false);
		mRoboMouseIcon.gameObject.SetActive(false);

		mMainTutorial.StopTutorial();

		yield return new WaitForSeconds(waitTime);

		mCanPerformAction = true;
		ShowMainMenuButtons(true);
	}

	/// <summary>
	/// Returns early during a transition. With askForPrompt true and the tutorial not yet seen, it
	/// only shows the creation prompt, plays its audio and sends an analytics event. Otherwise it
	/// starts the creation transition and hides the prompt.
	/// </summary>
	public void SwitchToCreation(bool askForPrompt = false)
	{
		if( mCanPerformAction == false )
		{
			return;
		}

		if( mClickAudio != null )
		{
			mClickAudio.ExecuteAction();
		}

		if( !PlayerPrefs.HasKey("CreationTutorial") && askForPrompt)
		{
			SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Creation_Prompt_Shown", String.Empty, -1, false);
			mCreationPrompt.gameObject.SetActive(true);

			if( mCreationPromptAudioAction != null )
			{
				mCreationPromptAudioAction.ExecuteAction();
			}
		}
		else
		{
			StartCoroutine(SwitchToCreationCoroutine());
			mCreationPrompt.gameObject.SetActive(false);
		}
	}

	IEnumerator SwitchToCreationCoroutine()
	{
		// Before the tutorial has been seen, the robot character is switched in first; with the
		// raise action set, this takes 0.5 + 0.1 + 0.5 = 1.1 s.
		if( !PlayerPrefs.HasKey("CreationTutorial") )
		{
			ShowMainMenuButtons(false);
			yield return StartCoroutine(ShowRobotCoroutine(true));
		}

		mCanPerformAction = false;
		mCreationHUDAction.ExecuteAction();
		ShowMainMenuButtons(false);
		mRoboMouseIcon.gameObject.SetActive(false);
		mRobotIcon.gameObject.SetActive(false);

		yield return new WaitForSeconds(2.0f);

		// The icon shown is always for the character not on screen: RoboMouse shows the robot icon
		// and the robot shows the RoboMouse icon. The creation HUD appears only for the robot.
		if(Managers.SelectedRobot.IsUsingRoboMouse)
		{
			mCurrentCharacter.gameObject.SetActive(false);
			mRoboMouse.gameObject.SetActive(true);
			mRobotIcon.gameObject.SetActive(true);
			mRoboMouseIcon.gameObject.SetActive(false);
		}
		else
		{
			mCurrentCharacter.gameObject.SetActive(true);
			mRoboMouse.gameObject.SetActive(false);
			mRobotIcon.gameObject.SetActive(false);
			mRoboMouseIcon.gameObject.SetActive(true);
		}

		mCreationHUD.gameObject.SetActive(!Managers.SelectedRobot.IsUsingRoboMouse);
		yield return new WaitForSeconds(0.5f);

		mCanPerformAction = true;

		// Runs after the gate reopens. The key is written before the tutorial starts, so the
		// tutorial starts at most once while the key stays stored.
		CheckForCreationTutorial();
	}

	void CheckForCreationTutorial()
	{
		if( !PlayerPrefs.HasKey("CreationTutorial") )
		{
			PlayerPrefs.SetInt("CreationTutorial", 1);
			mMainTutorial.StartTutorial();
		}
	}

	/// <summary>
	/// Does nothing if RoboMouse is already selected or a transition is running. Past those checks
	/// the analytics event is always sent; the click sound plays only when asked.
	/// </summary>
	public void ShowRoboMouse(bool playSound = false)
	{
		if(Managers.SelectedRobot.IsUsingRoboMouse)
		{
			return;
		}

		if( mCanPerformAction == false )
		{
			return;
		}

		if( playSound )
		{
			if( mClickAudio != null )
			{
				mClickAudio.ExecuteAction();
			}
		}

		SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Switch_To_RoboMouse", String.Empty, -1, false);
		StartCoroutine(ShowRoboMouseCoroutine());
	}

	/// <summary>
	/// Marks RoboMouse selected and hides the HUD, then raises for 0.5 s (only if the raise action
	/// is set), swaps the models and waits 0.1 s. It then lowers for 0.5 s, reopens the gate and
	/// shows the robot icon.
	/// </summary>
	IEnumerator ShowRoboMouseCoroutine()
	{
		mCanPerformAction = false;

		Managers.SelectedRobot.SetIsUsingRoboMouse(true);
		mCreationHUD.gameObject.SetActive(false);

		if( mRaiseCharacterAction != null )
		{
			mRaiseCharacterAction.ExecuteAction();
			yield return new WaitForSeconds(0.5f);
		}

		mRoboMouse.gameObject.SetActive(true);
		mCurrentCharacter.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.1f);

		if( mLowerCharacterAction != null )
		{
			mLowerCharacterAction.ExecuteAction();
		}
		yield return new WaitForSeconds(0.5f);
		mCanPerformAction = true;

		mRobotIcon.gameObject.SetActive(true);
		mRoboMouseIcon.gameObject.SetActive(false);
	}

	public void ShowRobot(bool playSound = false)
	{
		if(!Managers.SelectedRobot.IsUsingRoboMouse)
		{
			return;
		}

		if( mCanPerformAction == false )
		{
			return;
		}

		if( playSound )
		{
			if( mClickAudio != null )
			{
				mClickAudio.ExecuteAction();
			}
		}

		SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Switch_To_Robot", String.Empty, -1, false);
		StartCoroutine(ShowRobotCoroutine());
	}

	/// <summary>
	/// Mirrors ShowRoboMouseCoroutine but selects the robot, and at the end shows the RoboMouse
	/// icon and the creation HUD. SwitchToCreationCoroutine also waits on it.
	/// </summary>
	IEnumerator ShowRobotCoroutine(bool showRoboMouseIcon = true)
	{
		Managers.SelectedRobot.SetIsUsingRoboMouse(false);
		mCanPerformAction = false;

		if( mRaiseCharacterAction != null )
		{
			mRaiseCharacterAction.ExecuteAction();
			yield return new WaitForSeconds(0.5f);
		}

		mRoboMouse.gameObject.SetActive(false);
		mCurrentCharacter.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.1f);

		if( mLowerCharacterAction != null )
		{
			mLowerCharacterAction.ExecuteAction();
		}
		yield return new WaitForSeconds(0.5f);
		mCanPerformAction = true;
		mRoboMouseIcon.gameObject.SetActive(true);
		mRobotIcon.gameObject.SetActive(false);
		mCreationHUD.gameObject.SetActive(true);

	}

	/// <summary>
	/// Swaps the scene camera object for the QR object, hides the menu UI and icons, and shows the
	/// robot character in place of RoboMouse.
	/// </summary>
	public void ActivateQRObject()
	{
		if( mCanPerformAction == false )
		{
			return;
		}

		mQRObject.SetActive(true);
		mCameraObject.SetActive(false);
		ShowMainMenuButtons(false);
		mCreationHUD.gameObject.SetActive(false);
		mRobotIcon.gameObject.SetActive(false);
		mRoboMouseIcon.gameObject.SetActive(false);

		mCurrentCharacter.gameObject.SetActive(true);
		mRoboMouse.gameObject.SetActive(false);
	}

	/// <summary>
	/// The scanner receives the flag first. With true, the robot is shown and selected; with false,
	/// RoboMouse is shown and selected.
	/// </summary>
	public void SaveScannedQRRobot(bool save)
	{
		mQRScanner.SaveRobot(save);

		mRoboMouse.gameObject.SetActive(!save);
		mCurrentCharacter.gameObject.SetActive(save);

		Managers.SelectedRobot.SetIsUsingRoboMouse(!save);
	}

	void ShowMainMenuButtons(bool show)
	{
		mMainButtons.gameObject.SetActive(show);
	}
}
