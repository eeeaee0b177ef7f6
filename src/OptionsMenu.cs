/*
 * Options panel with sound-effect and music toggles. Each toggle flips the setting in
 * Managers.Options, redraws its on/off button pair from the new value, then plays the click audio.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour {

	[SerializeField] private Image mSoundButtonOn;
	[SerializeField] private Image mSoundButtonOff;
	[SerializeField] private Image mMusicButtonOn;
	[SerializeField] private Image mMusicButtonOff;

	[SerializeField] private PlayAudioClipActionHolder mAudioAction;

	/// <summary>
	/// Only logs missing button images; mAudioAction is not checked.
	/// </summary>
	void Awake()
	{
		if( mSoundButtonOn == null )
		{
			Debugger.LogError("Sound Button On is not set");
		}

		if( mMusicButtonOn == null )
		{
			Debugger.LogError("Music Button On is not set");
		}

		if( mSoundButtonOff == null )
		{
			Debugger.LogError("Sound Button Off is not set");
		}

		if( mMusicButtonOff == null )
		{
			Debugger.LogError("Music Button Off is not set");
		}
	}

	void Start()
	{
		ShowSoundSprite();
		ShowMusicSprite();
	}

	public void ToggleSoundFX()
	{
		Managers.Options.ToggleSoundFX();
		ShowSoundSprite();
		mAudioAction.ExecuteAction();
	}

	public void ToggleMusic()
	{
		Managers.Options.ToggleMusic();
		ShowMusicSprite();
		mAudioAction.ExecuteAction();
	}

	/// <summary>
	/// Hides both images, then shows the one matching the current setting, so exactly one of the
	/// pair is visible.
	/// </summary>
	void ShowSoundSprite()
	{
		mSoundButtonOn.gameObject.SetActive(false);
		mSoundButtonOff.gameObject.SetActive(false);

		if( Managers.Options.SoundFXEnabled )
		{
			mSoundButtonOn.gameObject.SetActive(true);
		}
		else
		{
			mSoundButtonOff.gameObject.SetActive(true);
		}
	}

	void ShowMusicSprite()
	{
		mMusicButtonOn.gameObject.SetActive(false);
		mMusicButtonOff.gameObject.SetActive(false);


		if( Managers.Options.MusicEnabled )
		{
			mMusicButtonOn.gameObject.SetActive(true);
		}
		else
		{
			mMusicButtonOff.gameObject.SetActive(true);
		}
	}
}
