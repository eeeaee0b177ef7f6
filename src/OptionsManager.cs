/*
 * Holds the sound-effect and music switches, registers the four named audio pools at Start, and
 * turns each switch into pool volumes of 1 or 0 plus an analytics event.
 */
using UnityEngine;
using UnityLib;

public class OptionsManager : MonoBehaviour
{
	private const string mSoundSaveString = "SoundEnabled";
	private const string mMusicSaveString = "MusicEnabled";
	
	/// <summary>
	/// Toggles flip these in-memory values only; nothing here reads or writes saved preferences.
	/// </summary>
	[SerializeField] private bool mSoundFXEnabled = true;
	[SerializeField] private bool mMusicEnabled = true;

	public bool SoundFXEnabled
	{
		get { return mSoundFXEnabled; }
	}

	public bool MusicEnabled
	{
		get { return mMusicEnabled; }
	}

	// Use this for initialization
	void Start () {
		// Pools are keyed by the AudioPools name strings, so SetPoolVolume must use the same
		// ToString keys.
		Managers.AudioSource.AddPool(AudioPools.UI.ToString());
		Managers.AudioSource.AddPool(AudioPools.SFX.ToString());
		Managers.AudioSource.AddPool(AudioPools.Robot.ToString());
		Managers.AudioSource.AddPool(AudioPools.Music.ToString());
	}

	public void ToggleSoundFX()
	{
		mSoundFXEnabled = !mSoundFXEnabled;
		// Sound effects cover the UI, SFX and Robot pools; Music is switched separately by
		// ToggleMusic.
		if (mSoundFXEnabled) {
						SA.Analytics.Google.Manager.Client.SendEventHit ("CompubotPlus", "SFX_Enabled", "", -1, false);
						Managers.AudioSource.SetPoolVolume (AudioPools.UI.ToString (), 1.0f);
						Managers.AudioSource.SetPoolVolume (AudioPools.SFX.ToString (), 1.0f);
						Managers.AudioSource.SetPoolVolume (AudioPools.Robot.ToString (), 1.0f);
				} else {
						SA.Analytics.Google.Manager.Client.SendEventHit ("CompubotPlus", "SFX_Disabled", "", -1, false);
						Managers.AudioSource.SetPoolVolume (AudioPools.UI.ToString (), 0);
						Managers.AudioSource.SetPoolVolume (AudioPools.SFX.ToString (), 0);
						Managers.AudioSource.SetPoolVolume (AudioPools.Robot.ToString (), 0);
				}
	}

	public void ToggleMusic()
	{
		// Flips first, so the branch taken describes the new state.
		mMusicEnabled = !mMusicEnabled;
		if (mMusicEnabled) {
						SA.Analytics.Google.Manager.Client.SendEventHit ("CompubotPlus", "Music_Enabled", "", -1, false);
						Managers.AudioSource.SetPoolVolume (AudioPools.Music.ToString (), 1.0f);
				} else {
						SA.Analytics.Google.Manager.Client.SendEventHit ("CompubotPlus", "Music_Disabled", "", -1, false);
						Managers.AudioSource.SetPoolVolume (AudioPools.Music.ToString (), 0);
				}
	}
}
