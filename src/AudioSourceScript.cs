/*
 * Plays one clip through the attached AudioSource and ties the GameObject's lifetime to that clip
 * through its TimedDestruction component. Each play method rejects a null clip, then sets the
 * clip, volume and looping, then schedules destruction, and only then calls Play. Volumes come
 * either from the caller or, by audio type, from the AudioManager found in Awake. On destroy,
 * playback stops and the script is removed from that manager.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class AudioSourceScript : MonoBehaviour
{
    private AudioManager audioManager;
    public bool fadingOut;
    public bool stopped;

    private void Awake()
    {
        // A cooldown of zero turns off the timer, so the object stays alive until a play method
        // schedules its end.
        gameObject.GetComponent<TimedDestruction>().cooldownLength = 0f;
        audioManager = FindObjectOfType(typeof(AudioManager)) as AudioManager;
    }

    private bool CheckClip(AudioClip clip)
    {
        if (clip == null)
        {
            Debug.LogError("Cannot play null clip.");
            return false;
        }
        return true;
    }

    private void ScheduleDestruction(AudioSource source, bool keepAlive)
    {
        TimedDestruction destruction = gameObject.GetComponent<TimedDestruction>();
        // Looping or kept-alive sounds get zero and never expire. Otherwise a 2.5 s clip makes the
        // object destroy itself once Time.time passes spawnTime plus 2.5.
        destruction.cooldownLength = keepAlive ? 0f : source.clip.length;
        // Resetting the start time measures the clip length from this call, not from when the
        // object woke.
        destruction.spawnTime = Time.time;
    }

    public void PlayMusic(AudioClip clip, float volume, bool looping = false)
    {
        if (!CheckClip(clip))
            return;
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clip;
        source.loop = looping;
        source.volume = volume;
        ScheduleDestruction(source, looping);
        if (!source.isPlaying)
            source.Play();
    }

    public void PlayMusic(AudioClip sound, bool looping = false)
    {
        // When no volume is given, the manager's music volume is used.
        float volume = audioManager.GetVolume(AudioManager.AudioType.MUSIC);
        PlayMusic(sound, volume, looping);
    }

    public void PlaySound(AudioClip clip)
    {
        if (!CheckClip(clip))
            return;
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clip;
        source.volume = audioManager.GetVolume(AudioManager.AudioType.SOUND);
        ScheduleDestruction(source, false);
        source.Play();
    }

    public void PlaySound(AudioClip clip, float vol)
    {
        if (!CheckClip(clip))
            return;
        AudioSource source = GetComponent<AudioSource>();
        source.volume = vol;
        source.clip = clip;
        ScheduleDestruction(source, false);
        source.Play();
    }

    public void PlaySound(AudioClip clip, float vol, bool destroy)
    {
        if (!CheckClip(clip))
            return;
        AudioSource source = GetComponent<AudioSource>();
        source.volume = vol;
        source.clip = clip;
        // Passing false for destroy keeps the object alive: keepAlive becomes true, so the
        // cooldown is zero.
        ScheduleDestruction(source, !destroy);
        source.Play();
    }

    public void PlaySound(AudioClip clip, bool looping)
    {
        if (!CheckClip(clip))
            return;
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clip;
        source.loop = looping;
        source.volume = audioManager.GetVolume(AudioManager.AudioType.SOUND);
        ScheduleDestruction(source, looping);
        if (!source.isPlaying)
            source.Play();
    }

    public void PlaySound(AudioClip clip, bool looping, float vol)
    {
        if (!CheckClip(clip))
            return;
        AudioSource source = GetComponent<AudioSource>();
        // Unlike the other overloads, vol scales the manager's sound volume, so 0.5 with a sound
        // volume of 0.8 gives 0.4.
        source.volume = vol * audioManager.GetVolume(AudioManager.AudioType.SOUND);
        source.clip = clip;
        source.loop = looping;
        ScheduleDestruction(source, looping);
        if (!source.isPlaying)
            source.Play();
    }

    public void SetVolume(float volume)
    {
        GetComponent<AudioSource>().volume = volume;
    }

    public float GetVolume()
    {
        return GetComponent<AudioSource>().volume;
    }

    public void StopSound()
    {
        GetComponent<AudioSource>().Stop();
    }

    public void OnDestroy()
    {
        // Destruction by the timer and by OnDisable both reach this point, so either way the
        // manager stops tracking this source.
        StopSound();
        audioManager.RemoveAudioSource(this);
    }
}
