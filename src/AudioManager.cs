/*
 * Keeps one persistent audio manager that clones a prefab audio source for each playback request,
 * names the clone after the requested clip, and attaches the clip whose name matches from the
 * music or sound-effect list. A clone that found its clip is recorded in playingMusic or
 * playingSounds. Later stop, pause, resume, fade and volume calls find clones by that object name,
 * either in those lists or among a parent transform's children. Coroutines handle delayed starts,
 * intro-then-second-clip playback and per-frame fades, and a fade-out sets a source's fadingOut
 * flag, which cancels any fade-in still running on it. Random picks remember the last name chosen
 * per parent, so an immediate repeat is moved to a neighbouring index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake also runs in edit mode, which is why it calls DontDestroyOnLoad and Destroy only when
/// Application.isPlaying is true.
/// </summary>
[ExecuteInEditMode]
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Cloned for every playback. PlayAudioForDuration also expects the clone to carry a
	/// TimedDestruction component.
	/// </summary>
	[SerializeField]
	private AudioSourceScript audioSourcePrefab;

	/// <summary>
	/// Clips are found by exact equality between the clip name and the spawned object's name.
	/// AddAdditionalAudio refuses a second clip with a name already in the list.
	/// </summary>
	[SerializeField]
	private List<AudioClip> soundEffects = new List<AudioClip>();

	[SerializeField]
	private List<AudioClip> musicTracks = new List<AudioClip>();

	/// <summary>
	/// Default volume for music playback and the level FadeInMusic raises to. SetVolume changes it
	/// and pushes it to tracked music.
	/// </summary>
	[SerializeField]
	private float musicVolume = 0.8f;

	[SerializeField]
	private float soundEffectVolume = 1.0f;

	/// <summary>
	/// Holds only sources that matched a clip. In this class entries leave these lists only through
	/// RemoveAudioSource, so destroyed sources can stay behind as Unity-null references, which is
	/// why most loops skip null entries.
	/// </summary>
	protected List<AudioSourceScript> playingMusic = new List<AudioSourceScript>();

	protected List<AudioSourceScript> playingSounds = new List<AudioSourceScript>();

	/// <summary>
	/// Points at the first AudioManager to run Awake, whether in play or edit mode.
	/// </summary>
	private static AudioManager instance = null;

	/// <summary>
	/// Written only by PlaySoundAtRandom, which replaces the entry for a parent on every call, so
	/// each parent has at most one remembered name here and Source stays null.
	/// </summary>
	private List<ParentSound> parentRandomSounds = new List<ParentSound>();

	/// <summary>
	/// An entry is replaced only when the new pick has the same parent and name, so one parent can
	/// collect several entries here.
	/// </summary>
	private List<ParentSound> parentRandomMusicTracks = new List<ParentSound>();

	public enum AudioType
	{
		MUSIC,
		SOUND
	}

	/// <summary>
	/// As a value type, List.Remove matches it by field values, so a copy taken while iterating
	/// still removes the stored entry.
	/// </summary>
	public struct ParentSound
	{
		public Transform Parent;

		public string SoundName;

		public AudioSourceScript Source;
	}

	/// <summary>
	/// Returns null until some AudioManager has run Awake.
	/// </summary>
	public static AudioManager Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// A later duplicate is destroyed only in play mode. In edit mode it survives, and instance
	/// keeps pointing at the first one.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;

			if (Application.isPlaying)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
		else if (Application.isPlaying)
		{
			Destroy(gameObject);
		}
	}

	// Instantiates an audio source and attaches it as a child to the given parent transform
	public void PlayAudio(string audioName, AudioType audioType = AudioType.SOUND)
	{
		// Passes a null parent, so the clone goes under the manager, plays at the category volume
		// and does not loop.
		PlayAudio(audioName, audioType, null);
	}

	public void PlayAudio(string audioName, AudioType audioType, Transform parent, bool loop = false)
	{
		float volume = GetVolume(audioType);
		PlayAudio(audioName, audioType, parent, volume, loop);
	}

	/// <summary>
	/// A null parent falls back to the singleton's transform, which may differ from this component
	/// if a duplicate exists in edit mode.
	/// </summary>
	public void PlayAudio(string audioName, AudioType audioType, Transform parent, float volume, bool loop = false)
	{
		//If parent to attach to is null
		if (parent == null)
		{
			//Attach to Audio Manager
			parent = AudioManager.Instance.transform;
		}

		//Create the audio source object and attach it to the transform specified
		AudioSourceScript audioSource = Instantiate(audioSourcePrefab, parent.transform.position, parent.transform.rotation);
		audioSource.transform.parent = parent;
		// The object name is the clip lookup key. If no clip matches, the object remains in the
		// scene silent and untracked.
		audioSource.gameObject.name = audioName;

		if (loop)
		{
			//Find the audio clip with the same name and play it
			AttachLoopedAudio(audioSource, audioType, volume);
		}
		else
		{
			//Find the audio clip with the same name and play it
			AttachAudio(audioSource, audioType, volume);
		}
	}

	/// <summary>
	/// The parent is dereferenced, so it must not be null. If the prefab has no TimedDestruction,
	/// GetComponent returns null and the cooldownLength line throws.
	/// </summary>
	public void PlayAudioForDuration(string audioName, AudioType audioType, float duration, Transform parent)
	{
		//Create the audio source object and attach it to the transform specified
		AudioSourceScript audioSource = Instantiate(audioSourcePrefab, parent.transform.position, parent.transform.rotation);
		audioSource.transform.parent = parent;
		audioSource.gameObject.name = audioName;
		audioSource.gameObject.GetComponent<TimedDestruction>().cooldownLength = duration;

		//Find the audio clip with the same name and play it
		AttachAudio(audioSource, audioType);
	}

	/// <summary>
	/// The clone is created and parented at once but stays silent until the coroutine attaches its
	/// clip.
	/// </summary>
	public void PlayAudioAfterDelay(string audioName, AudioType audioType, float delay, Transform parent)
	{
		//Create the audio source object and attach it to the transform specified
		AudioSourceScript audioSource = Instantiate(audioSourcePrefab, parent.transform.position, parent.transform.rotation);
		audioSource.transform.parent = parent;
		audioSource.gameObject.name = audioName;

		StartCoroutine(PlayAfterDelay(delay, audioSource, audioType));
	}

	private System.Collections.IEnumerator PlayAfterDelay(float delay, AudioSourceScript audioSource, AudioType audioType)
	{
		// Scaled Time.deltaTime is added each frame, so the real wait can run past delay by up to
		// one frame. A delay of zero or less skips the loop, and the clip attaches inside the
		// StartCoroutine call itself.
		float elapsedTime = 0.0f;
		while (elapsedTime < delay)
		{
			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		//Find the audio clip with the same name and play it
		AttachAudio(audioSource, audioType);
	}

	/// <summary>
	/// The clip first starts at the full category volume and drops to zero in the same frame. The
	/// audio type then picks which category volume the fade-in climbs to.
	/// </summary>
	public void PlayAudioFade(string audioName, AudioType audioType, Transform parent, float fadeDuration, bool loop)
	{
		AudioSourceScript audioSource = Instantiate(audioSourcePrefab, parent.transform.position, parent.transform.rotation);
		audioSource.transform.parent = parent;
		audioSource.gameObject.name = audioName;

		if (loop)
		{
			//Find the audio clip with the same name and play it
			AttachLoopedAudio(audioSource, audioType);
		}
		else
		{
			//Find the audio clip with the same name and play it
			AttachAudio(audioSource, audioType);
		}

		//Set source to 0
		audioSource.SetVolume(0.0f);

		if (audioType == AudioType.MUSIC)
		{
			StartCoroutine(FadeInMusic(audioSource, fadeDuration));
		}
		else
		{
			StartCoroutine(FadeInSingleAudio(audioSource, fadeDuration));
		}
	}

	private System.Collections.IEnumerator FadeInMusic(AudioSourceScript audioSource, float fadeDuration)
	{
		// Each second adds 1/fadeDuration of the target. For example, with fadeDuration 2 and
		// musicVolume 0.8 the volume rises 0.4 per second and reaches 0.8 after about 2 seconds.
		float fadeSpeed = 1.0f / fadeDuration;
		// Reads the real AudioSource volume, so the loop ends when that volume reaches the target
		// or the object is destroyed.
		while (audioSource && audioSource.GetComponent<AudioSource>().volume < musicVolume)
		{
			// A fade-out started on this source cancels the fade-in and leaves the volume where it
			// was.
			if (audioSource.fadingOut)
			{
				yield break;
			}

			audioSource.SetVolume(audioSource.GetComponent<AudioSource>().volume + (fadeSpeed * musicVolume * Time.deltaTime));
			yield return new WaitForEndOfFrame();
		}

		if (!audioSource)
		{
			yield break;
		}

		// The last frame's step can pass the target, so the volume is set to the target exactly.
		audioSource.SetVolume(musicVolume);
	}

	private System.Collections.IEnumerator FadeInSingleAudio(AudioSourceScript audioSource, float fadeDuration)
	{
		float fadeSpeed = 1.0f / fadeDuration;

		// Same rise as FadeInMusic, but toward soundEffectVolume.
		while (audioSource && audioSource.GetComponent<AudioSource>().volume < soundEffectVolume)
		{
			if (audioSource.fadingOut)
			{
				yield break;
			}

			audioSource.SetVolume(audioSource.GetComponent<AudioSource>().volume + (fadeSpeed * soundEffectVolume * Time.deltaTime));
			yield return new WaitForEndOfFrame();
		}

		if (!audioSource)
		{
			yield break;
		}

		audioSource.SetVolume(soundEffectVolume);
	}

	/// <summary>
	/// Plays the first clip now. The coroutine starts the second clip by name only once the first
	/// source object is gone.
	/// </summary>
	public void PlayAudioLoopStages(string audioInitialName, AudioType audioType, string audioLoopName, Transform parent)
	{
		//Create the audio source object and attach it to the transform specified
		AudioSourceScript audioSource = Instantiate(audioSourcePrefab, parent.transform.position, parent.transform.rotation);
		audioSource.transform.parent = parent;
		audioSource.gameObject.name = audioInitialName;

		//Find the audio clip with the same name and play it
		AttachAudio(audioSource, audioType);

		StartCoroutine(LoopAfterInitial(audioSource, audioLoopName, audioType, parent));
	}

	private System.Collections.IEnumerator LoopAfterInitial(AudioSourceScript audioSource, string audioLoopName, AudioType audioType, Transform parent)
	{
		// Waits while the first source exists. If PlayEndSound sets stopped, only the
		// AudioSourceScript component is destroyed, not its game object, and the second clip is
		// never started.
		while (audioSource)
		{
			if (audioSource.stopped)
			{
				Destroy(audioSource);
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}

		// A parent destroyed during the wait skips the second stage. Otherwise PlayAudio runs with
		// its default arguments.
		if (parent)
		{
			PlayAudio(audioLoopName, audioType, parent);
		}
	}

	public void PlaySoundAtRandom(Transform parent, params string[] tracks)
	{
		//Get the volume 
		float volume = GetVolume(AudioType.SOUND);

		PlaySoundAtRandom(parent, volume, tracks);
	}

	/// <summary>
	/// tracks must be non-empty, because the picked index is always read. Random.Range with ints
	/// excludes the upper bound, giving 0 to Length-1.
	/// </summary>
	public void PlaySoundAtRandom(Transform parent, float volume, params string[] tracks)
	{
		AudioSourceScript audioSource = Instantiate(audioSourcePrefab, parent.transform.position, parent.transform.rotation);
		audioSource.transform.parent = parent;

		int randomTrackIndex = Random.Range(0, tracks.Length);
		bool parentFound = false;
		ParentSound previousSound = new ParentSound();
		// If the pick repeats this parent's last name, the index moves up one, or down one from
		// the last slot. For example, with {A,B,C} and last C, picking 2 becomes 1. A single-track
		// array still repeats.
		foreach (ParentSound parentSound in parentRandomSounds)
		{
			if (parentSound.Parent == parent)
			{
				previousSound = parentSound;
				parentFound = true;
				if (tracks[randomTrackIndex] == parentSound.SoundName)
				{
					if (randomTrackIndex < tracks.Length - 1)
					{
						randomTrackIndex++;
					}
					else if (randomTrackIndex > 0)
					{
						randomTrackIndex--;
					}
				}
			}
		}

		// Swaps the old entry for the new pick, keeping one remembered name per parent.
		if (parentFound)
		{
			parentRandomSounds.Remove(previousSound);
		}
		parentRandomSounds.Add(new ParentSound() { Parent = parent, SoundName = tracks[randomTrackIndex], Source = null });

		//Set name of audio source
		audioSource.gameObject.name = tracks[randomTrackIndex];
		//Find the audio clip with the same name and play it
		AttachAudio(audioSource, AudioType.SOUND, volume);
	}

	public void PlayMusicAtRandom(Transform parent, float volume, params string[] tracks)
	{
		AudioSourceScript audioSource = Instantiate(audioSourcePrefab, parent.transform.position, parent.transform.rotation);
		audioSource.transform.parent = parent;

		int randomTrackIndex = Random.Range(0, tracks.Length);
		bool trackFound = false;
		ParentSound previousSound = new ParentSound();
		foreach (ParentSound parentSound in parentRandomMusicTracks)
		{
			// Unlike the sound version, an entry only counts when both the parent and the picked
			// name match it.
			if (parentSound.Parent == parent && tracks[randomTrackIndex] == parentSound.SoundName)
			{
				previousSound = parentSound;
				trackFound = true;
				if (randomTrackIndex < tracks.Length - 1)
				{
					randomTrackIndex++;
				}
				else if (randomTrackIndex > 0)
				{
					randomTrackIndex--;
				}
			}
		}

		if (trackFound)
		{
			parentRandomMusicTracks.Remove(previousSound);
			// Unity's null check treats an already destroyed source as null. Destroy here removes
			// the previous AudioSourceScript component, not its game object.
			if (previousSound.Source != null)
			{
				Destroy(previousSound.Source);
			}
		}
		// Stores the new source so a later repeat for this parent can find and destroy it.
		parentRandomMusicTracks.Add(new ParentSound() {Parent = parent, SoundName = tracks[randomTrackIndex], Source = audioSource });

        		//Set name of audio source
        		audioSource.gameObject.name = tracks[randomTrackIndex];

		//Find the audio clip with the same name and play it
		AttachAudio(audioSource, AudioType.MUSIC, volume);
	}

    /// <summary>
    /// The parent is ignored and no history is updated. List.Find returns null when no sound effect
    /// has the picked name.
    /// </summary>
    public AudioClip GetSoundAtRandom(Transform parent, params string[] tracks)
    {
        int randomTrackIndex = Random.Range(0, tracks.Length);
        var soundName = tracks[randomTrackIndex];
        return soundEffects.Find((a) => { return a.name == soundName; });
    }

    /// <summary>
    /// Uses the same repeat-avoidance as PlayMusicAtRandom, but only reads the history and never
    /// records its own pick.
    /// </summary>
    public AudioClip GetMusicAtRandom(Transform parent, params string[] tracks)
    {
        int randomTrackIndex = Random.Range(0, tracks.Length);
        foreach (ParentSound parentSound in parentRandomMusicTracks)
        {
            if (parentSound.Parent == parent && tracks[randomTrackIndex] == parentSound.SoundName)
            {
                if (randomTrackIndex < tracks.Length - 1)
                {
                    randomTrackIndex++;
                }
                else if (randomTrackIndex > 0)
                {
                    randomTrackIndex--;
                }
            }
        }
        var musicName = tracks[randomTrackIndex];
        return musicTracks.Find((a) => { return a.name == musicName; });
    }

    //Attaches an audioclip to the audiosource
    private void AttachAudio(AudioSourceScript audioSource, AudioType audioType)
	{
		float volume = GetVolume(audioType);
		AttachAudio(audioSource, audioType, volume);
	}

	//Attaches an audioclip to the audiosource with a specific volume
	private void AttachAudio(AudioSourceScript audioSource, AudioType audioType, float volume)
	{
		// Component.name is the game object's name, which the caller set to the requested clip
		// name.
		if (audioType == AudioType.MUSIC)
		{
			foreach (AudioClip audioClip in musicTracks)
			{
				if (audioClip.name == audioSource.name)
				{
					audioSource.PlayMusic(audioClip, volume, true);
					playingMusic.Add(audioSource);
				}
			}
		}
		else if (audioType == AudioType.SOUND)
		{
			foreach (AudioClip audioClip in soundEffects)
			{
				if (audioClip.name == audioSource.name)
				{
					audioSource.PlaySound(audioClip, volume);
					playingSounds.Add(audioSource);
				}
			}
		}
	}

	//Attaches an audioclip to the audiosource and sets the looping to be enabled
	private void AttachLoopedAudio(AudioSourceScript audioSource, AudioType audioType)
	{
		float volume = GetVolume(audioType);
		AttachLoopedAudio(audioSource, audioType, volume);
	}

	//Attaches an audioclip to the audiosource and sets the looping to be enabled with a volume
	private void AttachLoopedAudio(AudioSourceScript audioSource, AudioType audioType, float volume)
	{
		if (audioType == AudioType.MUSIC)
		{
			foreach (AudioClip audioClip in musicTracks)
			{
				if (audioClip.name == audioSource.name)
				{
					audioSource.PlayMusic(audioClip, volume, true);
					playingMusic.Add(audioSource);
				}
			}
		}
		else if (audioType == AudioType.SOUND)
		{
			foreach (AudioClip audioClip in soundEffects)
			{
				if (audioClip.name == audioSource.name)
				{
					audioSource.PlaySound(audioClip, true, volume);
					playingSounds.Add(audioSource);
				}
			}
		}
	}

	//Plays an ending sound then disables the loop sound as well as the initial sound
	public void PlayEndSound(string audioInitialName, string audioLoopName, string audioEndName, AudioType audioType, Transform parent)
	{
		// Acts on the first tracked sound named as either the initial or the looping clip, then
		// plays the end clip.
		foreach (AudioSourceScript playingAudio in playingSounds)
		{
			if (playingAudio.name == audioInitialName)
			{
				// LoopAfterInitial polls this flag. When it sees it, it stops waiting and never
				// starts the looping clip.
				playingAudio.stopped = true;

				//Play the ending sound - looping will destroy itself and initial waits until it has finished playing
				PlayAudio(audioEndName, audioType, parent);
				// Returning at once plays at most one end sound. It also stops the foreach from
				// resuming over playingSounds, which PlayAudio may have just added to.
				return;
			}
			else
			{
				if (playingAudio.name == audioLoopName)
				{
					Destroy(playingAudio.gameObject);

					////Play the ending sound - looping will destroy itself and initial waits until it has finished playing
					PlayAudio(audioEndName, audioType, parent);
					return;
				}
			}
		}
	}

	//Stops playing certain sounds
	public void StopSounds(params string[] audioNames)
	{
		// Destroy takes effect after the current Update, so this loop does not change the list.
		// Every source matching any given name is destroyed, not just the first.
		foreach (AudioSourceScript playingAudio in playingSounds)
		{
			if (playingAudio == null)
			{
				continue;
			}

			foreach (string audioName in audioNames)
			{
				//If the name of the audio matches that passed in - destroy the whole game object
				if (playingAudio.name == audioName)
				{
					Destroy(playingAudio.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Same as StopSounds, but for tracked music.
	/// </summary>
	public void StopMusic(params string[] musicNames)
	{
		foreach (AudioSourceScript playingMusicTrack in playingMusic)
		{
			if (playingMusicTrack == null)
			{
				continue;
			}

			foreach (string musicName in musicNames)
			{
				if (playingMusicTrack.name == musicName)
				{
					Destroy(playingMusicTrack.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Touches only tracked sound effects whose object name matches one of the given names.
	/// </summary>
	public void ResumeSound(params string[] audioNames)
	{
		foreach (AudioSourceScript playingAudio in playingSounds)
		{
			if (playingAudio == null)
			{
				continue;
			}

			foreach (string audioName in audioNames)
			{
				if (playingAudio.name == audioName)
				{
					playingAudio.GetComponent<AudioSource>().Play();
				}
			}
		}
	}

	public void ResumeAudioCueSounds(GameObject audioCue, bool overrideVolume = false, float newVolume = 1.0f)
	{
		// GetComponentsInChildren covers the object itself and its active descendants, tracked or
		// not.
		var audioSources = audioCue.transform.GetComponentsInChildren<AudioSourceScript>();

		foreach (var source in audioSources)
		{
			if (source == null)
			{
				continue;
			}

			// Writes straight to the AudioSource, bypassing SetVolume and the category volume.
			if (overrideVolume)
			{
				source.GetComponent<AudioSource>().volume = newVolume;
			}

			source.GetComponent<AudioSource>().Play();
		}
	}

	public void PauseAudioCueSounds(GameObject audioCue)
	{
		// Pauses every AudioSourceScript on the cue and its active descendants, whether or not the
		// manager tracks it.
		var audioSources = audioCue.transform.GetComponentsInChildren<AudioSourceScript>();

		foreach (var source in audioSources)
		{
			if (source == null)
			{
				continue;
			}


			source.GetComponent<AudioSource>().Pause();
		}
	}

	/// <summary>
	/// Pauses by name among tracked sound effects only. Music is not searched.
	/// </summary>
	public void PauseAudioSourceSounds(params string[] audioNames)
	{
		foreach (AudioSourceScript playingAudio in playingSounds)
		{
			if (playingAudio == null)
			{
				continue;
			}

			foreach (string audioName in audioNames)
			{
				if (playingAudio.name == audioName)
				{
					playingAudio.GetComponent<AudioSource>().Pause();
				}
			}
		}
	}
	
	/// <summary>
	/// Tests only whether a direct child has that object name, not whether its AudioSource is
	/// actually playing. The first check is a quick exit when nothing under the parent carries an
	/// AudioSourceScript.
	/// </summary>
	public bool IsPlayingAudio(string audio, Transform parent)
	{
		if (parent.GetComponentInChildren<AudioSourceScript>())
		{
			List<AudioSourceScript> allAudioSources = new List<AudioSourceScript>();

			for (int child = 0; child < parent.childCount; ++child)
			{
				if (parent.GetChild(child).GetComponent<AudioSourceScript>())
				{
					allAudioSources.Add(parent.GetChild(child).GetComponent<AudioSourceScript>());
				}
			}

			foreach (AudioSourceScript source in allAudioSources)
			{
				if (source.name == audio)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// true pauses every live tracked sound and music source. false calls Play on all of them,
	/// whether or not this method paused them.
	/// </summary>
	public void PauseSounds(bool pauseStatus)
	{
		foreach (AudioSourceScript playingAudio in playingSounds)
		{
			if (playingAudio == null)
			{
				continue;
			}

			if (pauseStatus)
			{
				playingAudio.GetComponent<AudioSource>().Pause();
			}
			else
			{
				playingAudio.GetComponent<AudioSource>().Play();
			}
		}

		foreach (AudioSourceScript playingAudio in playingMusic)
		{
			if (playingAudio == null)
			{
				continue;
			}

			if (pauseStatus)
			{
				playingAudio.GetComponent<AudioSource>().Pause();
			}
			else
			{
				playingAudio.GetComponent<AudioSource>().Play();
			}
		}
	}

	/// <summary>
	/// Starts a separate fade for every tracked source of the given type that has this name.
	/// </summary>
	public void FadeOutAudio(float fadeTime, float volumeChange, string audioName, AudioType audioType)
	{
		if (audioType == AudioType.MUSIC)
		{
			foreach (AudioSourceScript playingAudio in playingMusic)
			{
				if (playingAudio.name == audioName)
				{
					StartCoroutine(FadeOutSingleAudio(fadeTime, volumeChange, playingAudio, audioType));
				}
			}
		}
		else if (audioType == AudioType.SOUND)
		{
			foreach (AudioSourceScript playingAudio in playingSounds)
			{
				if (playingAudio.name == audioName)
				{
					StartCoroutine(FadeOutSingleAudio(fadeTime, volumeChange, playingAudio, audioType));
				}
			}
		}
	}

	private System.Collections.IEnumerator FadeOutSingleAudio(float fadeTime, float volumeChange, AudioSourceScript audio, AudioType audioType)
	{
		// Setting fadingOut cancels any fade-in still running on this source.
		audio.fadingOut = true;

		float audioTypeVolume = GetVolume(audioType);
		// Target level = current volume × volumeChange × category volume. For example, with volume
		// 1, volumeChange 0.5, category 1 and fadeTime 1, the target is 0.5 and the volume drops
		// 0.5 per second, ending after about 1 second.
		float finalVolume = audio.GetComponent<AudioSource>().volume * volumeChange * audioTypeVolume;
		float speed = finalVolume / fadeTime;

		// Each frame passes current × category − speed × deltaTime to SetVolume. The loop ends
		// when the AudioSource volume is no longer above target × category, or the source is
		// destroyed.
		while (audio && audio.GetComponent<AudioSource>().volume > finalVolume * audioTypeVolume)
		{
			audio.SetVolume(audio.GetComponent<AudioSource>().volume * audioTypeVolume - speed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}

		if (!audio)
		{
			yield break;
		}

		// Clears the flag and sets the volume to the computed target exactly.
		audio.fadingOut = false;
		audio.SetVolume(finalVolume);
	}

	public void FadeOutAudioStop(AudioType audioType, string audioName, float fadeTime)
	{
		if (audioType == AudioType.MUSIC)
		{
			foreach (AudioSourceScript playingAudio in playingMusic)
			{
				if (playingAudio.name == audioName)
				{
					StartCoroutine(FadeOutSingleAudioStop(playingAudio, audioType, fadeTime));
				}
			}
		}
		else if (audioType == AudioType.SOUND)
		{
			foreach (AudioSourceScript playingAudio in playingSounds)
			{
				if (playingAudio.name == audioName)
				{
					StartCoroutine(FadeOutSingleAudioStop(playingAudio, audioType, fadeTime));
				}
			}
		}
	}

	/// <summary>
	/// GetComponentInChildren returns only the first match, which may be the parent itself, so only
	/// that source is checked against the name.
	/// </summary>
	public void FadeOutAudioStop(string audioName, AudioType audioType, float fadeTime, Transform parent)
	{
		if (parent.GetComponentInChildren<AudioSourceScript>() && parent.GetComponentInChildren<AudioSourceScript>().name == audioName)
		{
			StartCoroutine(FadeOutSingleAudioStop(parent.GetComponentInChildren<AudioSourceScript>(), audioType, fadeTime));
		}
	}

	private System.Collections.IEnumerator FadeOutSingleAudioStop(AudioSourceScript audio, AudioType audioType, float fadeTime)
	{
		audio.fadingOut = true;

		// With category 1 and fadeTime 2, the volume drops 0.5 per second, going from 1 to 0 in
		// about 2 seconds.
		float speed = 1.0f / fadeTime;

		//Get the Audio Type Volume
		float audioTypeVolume = audioType == AudioType.MUSIC ? musicVolume : soundEffectVolume;

		while (audio && audio.GetComponent<AudioSource>().volume > 0)
		{
			// The category volume is read again each frame, so a SetVolume call during the fade
			// changes the rate.
			audioTypeVolume = audioType == AudioType.MUSIC ? musicVolume : soundEffectVolume;
			audio.SetVolume(audio.GetComponent<AudioSource>().volume * audioTypeVolume - speed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}

		if (!audio)
		{
			yield break;
		}

		audio.fadingOut = false;
		audio.SetVolume(0.0f);

		// Destroys the whole object once it is silent. Its list entry then becomes Unity-null.
		Destroy(audio.gameObject);
	}

	private System.Collections.IEnumerator FadeOutAudioChildren(float fadeTime, float volumeChange, Transform parent)
	{
		// Fades direct children one after another: each fade must finish before the next starts. A
		// child destroyed mid-fade ends the whole sequence.
		for (int child = 0; child < parent.childCount; ++child)
		{
			if (parent.GetChild(child).GetComponent<AudioSourceScript>())
			{
				AudioSourceScript audio = parent.GetChild(child).GetComponent<AudioSourceScript>();
				audio.fadingOut = true;

				// Unlike FadeOutSingleAudio, the target here is not scaled by the category volume,
				// although the loop test and each step use soundEffectVolume.
				float finalVolume = audio.GetComponent<AudioSource>().volume * volumeChange;
				float speed = finalVolume / fadeTime;

				while (audio && audio.GetComponent<AudioSource>().volume > finalVolume * soundEffectVolume)
				{
					audio.SetVolume(audio.GetComponent<AudioSource>().volume * soundEffectVolume - speed * Time.deltaTime);
					yield return new WaitForEndOfFrame();
				}

				if (!audio)
				{
					yield break;
				}

				audio.fadingOut = false;
				audio.SetVolume(finalVolume);
			}
		}
	}

	//Returns the current audio type volume based on the enum type passed in - music or sound
	public float GetVolume(AudioType audioType)
	{
		return (audioType == AudioType.MUSIC) ? musicVolume : soundEffectVolume;
	}

	/// <summary>
	/// Stores the new level and pushes it to every live tracked source of that type, overwriting
	/// explicit per-call volumes and any fade in progress. Any type other than MUSIC counts as
	/// sound.
	/// </summary>
	public void SetVolume(AudioType audioType, float volume)
	{
		if (audioType == AudioType.MUSIC)
		{
			Debug.Log("Adjusting Volume of Music!");
			musicVolume = volume;
			AdjustVolumeForPlayingAudio(playingMusic, volume);
		}
		else
		{
			soundEffectVolume = volume;
			AdjustVolumeForPlayingAudio(playingSounds, volume);
		}
	}

	//Changes the volume on all the audio currently being played by the audio manager
	private void AdjustVolumeForPlayingAudio(List<AudioSourceScript> playingAudio, float volume)
	{
		if (playingAudio == null)
		{
			return;
		}

		// Destroyed entries compare equal to null under Unity's operator and are skipped.
		foreach (AudioSourceScript audioSource in playingAudio)
		{
			if (audioSource != null)
			{
				audioSource.SetVolume(volume);
			}
		}
	}

	//Remove an AudioSource from any list in the AudioManager
	public void RemoveAudioSource(AudioSourceScript audioSource)
	{
		if (playingMusic.Contains(audioSource))
		{
			playingMusic.Remove(audioSource);
		}

		if (playingSounds.Contains(audioSource))
		{
			playingSounds.Remove(audioSource);
		}
	}

	//Remove all AudioSources of a certain type from the Audio Manager
	public void RemoveAllAudioSources(AudioType type)
	{
		// Destroys the live sources' objects, but this method does not remove their list entries.
		List<AudioSourceScript> sources = GetAudioSources(type);

		foreach (AudioSourceScript source in sources)
		{
			if (source == null)
			{
				continue;
			}

			Destroy(source.gameObject);
		}
	}

	//Stops the sound on all AudioSources of a certain type
	public void StopAllAudioSources(AudioType type)
	{
		// Calls StopSound on every entry of the live list. The objects are not destroyed.
		List<AudioSourceScript> sources = GetAudioSources(type);

		foreach (AudioSourceScript source in sources)
		{
			source.StopSound();
		}
	}

	//Adds additional audio to list of Audio Clips to Add to audio sources that are already created
	public void AddAdditionalAudio(AudioType audioType, AudioClip audioClip)
	{
		if (audioType == AudioType.MUSIC)
		{
			foreach (AudioClip clip in musicTracks)
			{
				// Comparing lengths first is only a shortcut; the result equals plain name
				// equality. A duplicate logs a warning and leaves the list unchanged.
				if (clip.name.Length == audioClip.name.Length && clip.name == audioClip.name)
				{
					Debug.LogWarning("Music Track Already Exists " + clip.name);
					return;
				}
			}
			musicTracks.Add(audioClip);
		}
		else if (audioType == AudioType.SOUND)
		{
			foreach (AudioClip clip in soundEffects)
			{
				if (clip.name.Length == audioClip.name.Length && clip.name == audioClip.name)
				{
					Debug.LogWarning("Audio Clip Already Exists " + clip.name);
					return;
				}
			}
			soundEffects.Add(audioClip);
		}
	}

	//Retrieves a specific audio source from a transform
	public AudioSourceScript GetAudioAttachedToTransform(Transform parent, string audioName)
	{
		// Searches the parent and its active descendants and returns the first name match, or null
		// if none.
		AudioSourceScript[] audios = parent.GetComponentsInChildren<AudioSourceScript>();

		foreach (AudioSourceScript audio in audios)
		{
			if (audio.name == audioName)
			{
				return audio;
			}
		}

		return null;
	}

	//Retrieves all audio sources attached to a transform
	public AudioSource[] GetAudioSourcesAttachedToTransform(Transform parent)
	{
		return parent.GetComponentsInChildren<AudioSource>();
	}

	//Gets a list of audio sources based on the audio type passed in 
	private List<AudioSourceScript> GetAudioSources(AudioType type)
	{
		List<AudioSourceScript> sources = null;
		switch (type)
		{
			case AudioType.MUSIC:
				sources = playingMusic;
				break;
			case AudioType.SOUND:
				sources = playingSounds;
				break;
		}
		return sources;
	}

	/// <summary>
	/// Any type other than MUSIC searches the sound effects. The first name match wins; otherwise
	/// the method logs an error and returns null.
	/// </summary>
	public AudioClip GetAudioClip(string name, AudioType audioType)
	{
		if (audioType == AudioType.MUSIC)
		{
			foreach (AudioClip track in musicTracks)
			{
				if (name == track.name)
				{
					return track;
				}
			}
		}
		else
		{
			foreach (AudioClip sound in soundEffects)
			{
				if (name == sound.name)
				{
					return sound;
				}
			}
		}

		Debug.LogError("Sound File could not be found");
		return null;
	}

	/// <summary>
	/// Removes only the first reference-equal entry from the sound-effect list. The music list is
	/// not touched.
	/// </summary>
	public void RemoveClipFromSoundEffectList(AudioClip audioClip)
	{
		if (audioClip == null)
		{
			Debug.LogWarning("Clip to remove that was specified is null");
			return;
		}

		soundEffects.Remove(audioClip);
	}
}
