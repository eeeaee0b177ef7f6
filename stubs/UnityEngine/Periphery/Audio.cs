// Stand-in for UnityEngine (Unity 5.4): AudioClip and AudioSource, silent; a clip plays for its length in game time. Not Unity's code.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float mLength;
		public float length { get { return mLength; } }
		/// <summary>
		/// Unity's AudioClip has no such method; its AudioClip.Create takes sample counts and a
		/// frequency, while this one only sets a name and a length in seconds.
		/// </summary>
		public static AudioClip CreatePlaceholder(string name, float length) { return new AudioClip { name = name, mLength = length }; }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip mClip;
		[SerializeField] float mVolume = 1f;
		[SerializeField] bool mLoop;
		[SerializeField] bool mPlayOnAwake = true;
		[NonSerialized] bool mPlaying, mPaused;
		[NonSerialized] float mStart, mPausedAt;

		public AudioClip clip { get { return mClip; } set { if (value != mClip) Stop(); mClip = value; } }
		public float volume { get { return mVolume; } set { mVolume = Mathf.Clamp(value, 0f, 1f); } }
		public bool loop { get { return mLoop; } set { mLoop = value; } }
		public bool playOnAwake { get { return mPlayOnAwake; } set { mPlayOnAwake = value; } }
		public bool isPlaying { get { if (mDestroyed) throw new MissingReferenceException("The object of type 'AudioSource' has been destroyed but you are still trying to access it."); UpdateState(); return mPlaying && !mPaused; } }

		public float time
		{
			get
			{
				UpdateState();
				if (!mPlaying) return 0f;
				float p = mPaused ? mPausedAt : Math.Max(0f, Time.time - mStart);
				return mLoop && mClip.length > 0 ? p % mClip.length : p;
			}
			set { if (mPaused) mPausedAt = value; else mStart = Time.time - value; }
		}

		void UpdateState()
		{
			if (mPlaying && !mPaused && !mLoop && Time.time - mStart >= mClip.length) mPlaying = false;
		}

		public void Play() { Play(0); }

		public void Play(ulong delay)
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (mClip == null) return;
			if (mPaused) { mPaused = false; mStart = Time.time - mPausedAt; return; }
			mPlaying = true;
			mStart = Time.time + delay / 44100f;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			mPausedAt = Math.Max(0f, Time.time - mStart);
			mPaused = true;
		}

		public void Stop() { mPlaying = false; mPaused = false; }

		void OnEnable() { if (mPlayOnAwake && mClip != null) Play(); }
		void OnDisable() { Stop(); }
	}
}
