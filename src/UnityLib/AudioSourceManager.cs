using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityLib
{
    public class AudioSourceManager : MonoBehaviour, IManager
    {
        [Serializable]
        public class Configuration
        {
            public Transform Transform;
            public float Volume = 1;
            public ulong Delay = 0;
            public bool IsLooping = false;
            public PlaybackType PlaybackType = PlaybackType.IgnoreReplay;
        }

        public enum PlaybackType
        {
            IgnoreReplay,
            ForceReplay,
            Mix,
        }

        protected class Pool
        {
            public string Name = string.Empty;

            public List<AudioSource> AudioSources = new List<AudioSource>();

            private float _volume = 1;
            public float Volume
            {
                get
                {
                    return _volume;
                }
                set
                {
                    _volume = value;
                    if (_volume < 0)
                    {
                        _volume = 0;
                    }
                    foreach (AudioSource source in AudioSources)
                    {
                        if (source != null)
                        {
                            source.volume = _volume;
                        }
                    }
                }
            }

            public Pool(string name, List<AudioSource> sources = null)
            {
                Name = name;
                if (sources != null)
                {
                    AudioSources = sources;
                }
            }
        }

        private const string DefaultPool = "DefaultPool";

        protected Dictionary<string, Pool> availablePools;

        [SerializeField]
        protected int maxAudioSourceCount = 20;

        protected bool _isEnabled = true;

        public bool IsInitialized { get; protected set; }

        private void Awake()
        {
            availablePools = new Dictionary<string, Pool>();
        }

        public void Initialize()
        {
            IsInitialized = true;
        }

        /// <summary>
        /// Toggle emitting audio on and off globally.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                foreach (Pool pool in availablePools.Values)
                {
                    foreach (AudioSource source in pool.AudioSources.Where(s => s != null))
                    {
                        source.enabled = _isEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Use this method to add a new audio source to the default pool.
        /// </summary>
        /// <param name="clip">A clip to add to the audiosource at creation.</param>
        /// <param name="sourceTransform">The transform where this AudioSource is added to.</param>
        public AudioSource Add(AudioClip clip = null, Transform sourceTransform = null)
        {
            return Add(DefaultPool, clip, sourceTransform);
        }

        /// <summary>
        /// Use this method to add a new audio source.
        /// </summary>
        /// <param name="poolId">The pool where the AudioSource belongs.</param>
        /// <param name="clip">A clip to add to the audiosource at creation.</param>
        /// <param name="sourceTransform">The transform where this AudioSource is added to.</param>
        public AudioSource Add(string poolId, AudioClip clip = null, Transform sourceTransform = null)
        {
            // No more sources are available.
            if (availablePools.Values.Sum(p => p.AudioSources.Count(s => s != null)) >= maxAudioSourceCount)
            {
                return null;
            }

            if (sourceTransform == null)
            {
                sourceTransform = transform;
            }
            if (!availablePools.ContainsKey(poolId))
            {
                availablePools.Add(poolId, new Pool(poolId));
            }
            Pool pool = availablePools[poolId];

            AudioSource source = sourceTransform.gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            pool.AudioSources.Add(source);

            source.clip = clip;
            return source;
        }

        /// <summary>
        /// Use this method to add a new AudioSource pool.
        /// </summary>
        /// <param name="poolId">The name of the pool where this AudioSource belongs.</param>
        public void AddPool(string poolId)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Pool newPool = new Pool(poolId);
                availablePools.Add(poolId, newPool);
            }
            else
            {

                Debug.LogWarning("Could not add new pool as it already exists");
            }
        }

        /// <summary>
        /// Use this method to remove all references to an audio clip.
        /// </summary>
        /// <param name="clip">The clip that needs to be removed.</param>
        public void Remove(AudioClip clip)
        {
            Remove(clip.name);
        }

        /// <summary>
        /// Use this method to remove all references to an audio clip by its name.
        /// </summary>
        /// <param name="clipName">Name of the clip that needs to be removed.</param>
        public void Remove(string clipName)
        {
            int totalRemovedCount = 0;
            Predicate<AudioSource> sourcePredicate = (s =>
            {
                return s != null && s.clip != null && s.clip.name == clipName;
            });

            foreach (Pool pool in availablePools.Values)
            {
                foreach (AudioSource source in pool.AudioSources.Where(s => sourcePredicate(s)))
                {
                    Resources.UnloadAsset(source.clip);
                    Destroy(source);
                }
                totalRemovedCount += pool.AudioSources.RemoveAll(sourcePredicate);
            }

            if (totalRemovedCount == 0)
                Debug.LogWarning(string.Format("No AudioSources associated with audio clip {0} have been found.", clipName));
        }

        /// <summary>
        /// Use this method to remove all references to an audio clip in a specific pool.
        /// </summary>
        /// <param name="poolId">The pool where the clip belongs.</param>
        /// <param name="clip">The clip that needs to be removed.</param>
        public void Remove(string poolId, AudioClip clip)
        {
            Remove(poolId, clip.name);
        }

        /// <summary>
        /// Use this method to remove all references to an audio clip by its name in a specific pool.
        /// </summary>
        /// <param name="poolId">The pool where the clip belongs.</param>
        /// <param name="clipName">The name of the clip that needs to be removed.</param>
        public void Remove(string poolId, string clipName)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot remove clip {0} from non-existent pool {1}", clipName, poolId));
                return;
            }

            Predicate<AudioSource> sourcePredicate = (s =>
            {
                return s != null && s.clip != null && s.clip.name == clipName;
            });

            foreach (AudioSource source in availablePools[poolId].AudioSources.Where(s => sourcePredicate(s)))
            {
                Resources.UnloadAsset(source.clip);
                Destroy(source);
            }
            availablePools[poolId].AudioSources.RemoveAll(sourcePredicate);
        }

        /// <summary>
        /// Use this method to remove all audio clips and their references.
        /// </summary>
        public void RemoveAll()
        {
            foreach (Pool pool in availablePools.Values)
            {
                foreach (AudioSource source in pool.AudioSources.Where(s => s != null))
                {
                    if (source.clip != null)
                    {
                        Resources.UnloadAsset(source.clip);
                    }
                    Destroy(source);
                }
                pool.AudioSources.Clear();
            }
        }

        /// <summary>
        /// Use this method to remove all audio sources and clips in a pool. This method unloads the pool's clips from the memory.
        /// </summary>
        /// <param name="poolId">The pool to be emptied.</param>
        public void RemoveAll(string poolId)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot remove audio sources and clips from non-existent pool {0}", poolId));
                return;
            }

            foreach (AudioSource source in availablePools[poolId].AudioSources.Where(s => s != null))
            {
                if (source.clip != null)
                {
                    Resources.UnloadAsset(source.clip);
                }
                Destroy(source);
            }
            availablePools[poolId].AudioSources.Clear();
        }

        /// <summary>
        /// Use this method to set volume for all sources in a pool. This overrides volume configuration settings in the pool's clips that started playing after this method call.
        /// </summary>
        /// <param name="poolId">The pool that should have the volume changed.</param>
        /// <param name="volume">The new volume value.</param>
        public void SetPoolVolume(string poolId, float volume)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot set volume for non-existent pool {0}.", poolId));
                return;
            }

            availablePools[poolId].Volume = volume;
        }

        /// <summary>
        /// Use this method to set volume for all sources where the same audio clip is playing. This overrides volume configuration settings in the pool's clips that started playing after this method call, but not the pool's volume setting.
        /// </summary>
        /// <param name="clip">The clip that should have the volume changed.</param>
        /// <param name="volume">The new volume value.</param>
        public void SetAudioClipVolume(AudioClip clip, float volume)
        {
            SetAudioClipVolume(clip.name, volume);
        }

        /// <summary>
        /// Use this method to set volume for all sources where the same audio clip is playing by its name. This overrides volume configuration settings in the pool's clips that started playing after this method call, but not the pool's volume setting.
        /// </summary>
        /// <param name="clipName">The clip name that should have the volume changed.</param>
        /// <param name="volume">The new volume value.</param>
        public void SetAudioClipVolume(string clipName, float volume)
        {
            foreach (Pool pool in availablePools.Values)
            {
                foreach (AudioSource source in pool.AudioSources.Where(s => s != null && s.clip != null && s.clip.name == clipName))
                {
                    source.volume = volume;
                }
            }
        }

        /// <summary>
        /// Use this method to set volume for all sources where the same audio clip is playing in a pool. This overrides volume configuration settings in the pool's clips that started playing after this method call, but not the pool's volume setting.
        /// </summary>
        /// <param name="poolId">The pool that contains the clip that should have the volume changed.</param>
        /// <param name="clip">The clip that should have the volume changed.</param>
        /// <param name="volume">The new volume value.</param>
        public void SetAudioClipVolume(string poolId, AudioClip clip, float volume)
        {
            SetAudioClipVolume(poolId, clip.name, volume);
        }

        /// <summary>
        /// Use this method to set volume for all sources where the same audio clip is playing by its name in a pool. This overrides volume configuration settings in the pool's clip that started playing after this method call, but not the pool's volume setting.
        /// </summary>
        /// <param name="poolId">The pool that contains the clip that should have the volume changed.</param>
        /// <param name="clipName">The clip name that should have the volume changed.</param>
        /// <param name="volume">The new volume value.</param>
        public void SetAudioClipVolume(string poolId, string clipName, float volume)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot set volume for audio clip {0} in non-existent pool {1}", clipName, poolId));
                return;
            }

            Pool pool = availablePools[poolId];
            foreach (AudioSource source in pool.AudioSources.Where(s => s != null && s.clip != null && s.clip.name == clipName))
            {
                source.volume = volume;
            }
        }

        /// <summary>
        /// Use this method to get an audio source that plays or was playing an audio clip.
        /// </summary>
        /// <param name="clip">The audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(AudioClip clip, bool isPlaying)
        {
            return GetAudioSource(clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get an audio source that plays or was playing an audio clip.
        /// </summary>
        /// <param name="clipName">The name of the audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(string clipName, bool isPlaying)
        {
            AudioSource source = null;
            foreach (Pool pool in availablePools.Values)
            {
                source = pool.AudioSources.Find(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying);
                if (source != null)
                {
                    return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Use this method to get an audio source that is playing or was playing an audio clip at a specific transform.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source was playing the clip.</param>
        /// <param name="clip">The audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(Transform sourceTransform, AudioClip clip, bool isPlaying)
        {
            return GetAudioSource(sourceTransform, clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get an audio source that is playing or was playing an audio clip at a specific transform.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source was playing the clip.</param>
        /// <param name="clipName">The name of the audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(Transform sourceTransform, string clipName, bool isPlaying)
        {
            AudioSource source = null;
            foreach (Pool pool in availablePools.Values)
            {
                source = pool.AudioSources.Find(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying && s.transform == sourceTransform);
                if (source != null)
                {
                    return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Use this method to get an audio source that plays or was playing an audio clip in <paramref name="poolId"/> pool.
        /// </summary>
        /// <param name="poolId">The pool to search for the audio source.</param>
        /// <param name="clip">The audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(string poolId, AudioClip clip, bool isPlaying)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                return null;
            }

            return GetAudioSource(poolId, clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get an audio source that is playing or was playing an audio clip in <paramref name="poolId"/> pool.
        /// </summary>
        /// <param name="poolId">The pool to search for the audio source.</param>
        /// <param name="clipName">The name of the audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(string poolId, string clipName, bool isPlaying)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                return null;
            }
            Pool pool = availablePools[poolId];
            return pool.AudioSources.Find(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying);
        }

        /// <summary>
        /// Use this method to get an audio source that is playing or was playing an audio clip in <paramref name="poolId"/> pool and is located at <paramref name="sourceTransform"/> transform.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source is playing the clip.</param>
        /// <param name="poolId">The pool to search for the audio source.</param>
        /// <param name="clip">The audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(Transform sourceTransform, string poolId, AudioClip clip, bool isPlaying)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                return null;
            }

            return GetAudioSource(sourceTransform, poolId, clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get an audio source that is playing or was playing an audio clip in <paramref name="poolId"/> pool and is located at <paramref name="sourceTransform"/> transform.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source is playing the clip.</param>
        /// <param name="poolId">The pool to search for the audio source.</param>
        /// <param name="clipName">The name of the audio clip that is currenly playing.</param>
        /// <param name="isPlaying">Is the audio clip still playing or was it paused?</param>
        public AudioSource GetAudioSource(Transform sourceTransform, string poolId, string clipName, bool isPlaying)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot find audio source with clip {0} at a non-existent pool {1}", clipName, poolId));
                return null;
            }
            Pool pool = availablePools[poolId];
            return pool.AudioSources.Find(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying && s.transform == sourceTransform);
        }


        /// <summary>
        /// Use this method to get audio sources having a specified audio clip.
        /// </summary>
        /// <param name="clip">The audio clip that the audio sources are playing.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(AudioClip clip, bool isPlaying = false)
        {
            return GetAudioSources(clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get audio sources having a specified audio clip by its name.
        /// </summary>
        /// <param name="clipName">The audio clip name that the audio sources are playing.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(string clipName, bool isPlaying = false)
        {
            List<AudioSource> resultList = new List<AudioSource>();
            foreach (Pool pool in availablePools.Values)
            {
                List<AudioSource> sources = pool.AudioSources.FindAll(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying);
                resultList.AddRange(sources);
            }
            return resultList;
        }

        /// <summary>
        /// Use this method to get audio sources having a specified audio clip in a specified transform.
        /// </summary>
        /// <param name="clip">The audio clip that the audio sources are playing.</param>
        /// <param name="sourceTransform">The transform at which the audio source is playing the clip.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(Transform sourceTransform, AudioClip clip, bool isPlaying = false)
        {
            return GetAudioSources(sourceTransform, clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get audio sources having a specified audio clip by its name.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source is playing the clip.</param>
        /// <param name="clipName">The audio clip name that the audio sources are playing.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(Transform sourceTransform, string clipName, bool isPlaying = false)
        {
            List<AudioSource> resultList = new List<AudioSource>();
            foreach (Pool pool in availablePools.Values)
            {
                List<AudioSource> sources = pool.AudioSources.FindAll(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying && s.transform == sourceTransform);
                resultList.AddRange(sources);
            }
            return resultList;
        }

        /// <summary>
        /// Use this method to get audio sources having a specified audio clip in a specific pool.
        /// </summary>
        /// <param name="poolId">The pool where the audio source belongs to.</param>
        /// <param name="clip">The audio clip that the audio sources are playing.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(string poolId, AudioClip clip, bool isPlaying = false)
        {
            return GetAudioSources(poolId, clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get audio sources having a specified audio clip by its name in a specific pool.
        /// </summary>
        /// <param name="poolId">The pool where the audio source belongs to.</param>
        /// <param name="clipName">The audio clip name that the audio sources are playing.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(string poolId, string clipName, bool isPlaying = false)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot find audio source with clip {0} at a non-existent pool {1}", clipName, poolId));
                return null;
            }
            Pool pool = availablePools[poolId];
            return pool.AudioSources.FindAll(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying);
        }

        /// <summary>
        /// Use this method to get audio sources having a specified audio clip in a specific pool and located a specific transform.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source is playing the clip.</param>
        /// <param name="poolId">The pool where the audio source belongs to.</param>
        /// <param name="clip">The audio clip that the audio sources are playing.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(Transform sourceTransform, string poolId, AudioClip clip, bool isPlaying = false)
        {
            return GetAudioSources(sourceTransform, poolId, clip.name, isPlaying);
        }

        /// <summary>
        /// Use this method to get audio sources having a specified audio clip by its name in a specific pool  and located a specific transform.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source is playing the clip.</param>
        /// <param name="poolId">The pool where the audio source belongs to.</param>
        /// <param name="clipName">The audio clip name that the audio sources are playing.</param>
        /// <param name="isPlaying">Set this to true to get sources with playing clips, or false to get paused and stopped ones.</param>
        public List<AudioSource> GetAudioSources(Transform sourceTransform, string poolId, string clipName, bool isPlaying = false)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot find audio source with clip {0} at a non-existent pool {1}", clipName, poolId));
                return null;
            }
            Pool pool = availablePools[poolId];
            return pool.AudioSources.FindAll(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying == isPlaying && s.transform == sourceTransform);
        }

        /// <summary>
        /// Use this method to get an available audio source.
        /// </summary>
        /// <param name="clip">A clip to add to the audiosource.</param>
        /// <returns>Returns an available audio source. If there is no available one in the default pool and new AudioSources cannot be added anymore, returns null.</returns>
        public AudioSource GetAvailableSource(AudioClip clip = null)
        {
            return GetAvailableSource((Transform)null, clip);
        }

        /// <summary>
        /// Use this method to get an available audio source.
        /// </summary>
        /// <param name="clip">A clip to add to the audiosource.</param>
        /// <param name="sourceTransform">The transform where this AudioSource is added to.</param>
        /// <returns>Returns an available audio source. If there is no available one and new AudioSources cannot be added anymore, returns null.</returns>
        public AudioSource GetAvailableSource(Transform sourceTransform, AudioClip clip = null)
        {
            if (sourceTransform == null)
                sourceTransform = transform;

            int availableSourceCount = GetAvailableSourceCount();
            // No more sources are available.
            if (availableSourceCount > maxAudioSourceCount)
            {
                return null;
            }
            foreach (Pool pool in availablePools.Values)
            {
                pool.AudioSources.RemoveAll(s => s == null);
                AudioSource source = pool.AudioSources.Find(s => !s.isPlaying && !IsPaused(s) && s.transform == sourceTransform);
                if (source != null)
                {
                    source.clip = clip;
                    return source;
                }
            }
            return Add(DefaultPool, clip, sourceTransform);
        }

        /// <summary>
        /// Use this method to get an available audio source.
        /// </summary>
        /// <param name="poolId">The pool where the audio source belongs to.</param>
        /// <param name="clip">A clip to add to the audiosource.</param>
        /// <returns>Returns an available audio source. If there is no available one and new AudioSources cannot be added anymore, returns null.</returns>
        public AudioSource GetAvailableSource(string poolId, AudioClip clip = null)
        {
            return GetAvailableSource(null, poolId, clip);
        }

        /// <summary>
        /// Use this method to get an available audio source.
        /// </summary>
        /// <param name="sourceTransform">The transform at which the audio source is playing the clip.</param>
        /// <param name="poolId">The pool where the audio source belongs to.</param>
        /// <param name="clip">A clip to add to the audiosource.</param>
        /// <returns>Returns an available audio source. If there is no available one and new AudioSources cannot be added anymore, returns null.</returns>
        public AudioSource GetAvailableSource(Transform sourceTransform, string poolId, AudioClip clip = null)
        {
            if (sourceTransform == null)
                sourceTransform = transform;

            int availableSourceCount = GetAvailableSourceCount();
            // No more sources are available.
            if (availableSourceCount > maxAudioSourceCount)
            {
                return null;
            }
            if (availablePools.ContainsKey(poolId))
            {
                Pool pool = availablePools[poolId];
                pool.AudioSources.RemoveAll(s => s == null);
                AudioSource source = pool.AudioSources.Find(s => !s.isPlaying && !IsPaused(s) && s.transform == sourceTransform);
                if (source != null)
                {
                    source.clip = clip;
                    return source;
                }
            }
            return Add(poolId, clip, sourceTransform);
        }

        /// <summary>
        /// Use this method to get the number of available sources in the pool.
        /// </summary>
        public int GetAvailableSourceCount()
        {
            int availableSourceCount = 0;
            foreach (Pool pool in availablePools.Values)
            {
                for (int i = 0; i < pool.AudioSources.Count; i++)
                {
                    if (pool.AudioSources[i] == null)
                    {
                        continue;
                    }
                    if (!pool.AudioSources[i].isPlaying)
                    {
                        availableSourceCount++;
                    }
                }
            }
            return availableSourceCount;
        }

        /// <summary>
        /// Use this method to determine, whether an audio clip is currently playing.
        /// </summary>
        public bool IsPlaying(AudioClip audioClip)
        {
            return IsPlaying(audioClip.name);
        }

        /// <summary>
        /// Use this method to determine, whether an audio clip is currently playing.
        /// </summary>
        public bool IsPlaying(string audioClipName)
        {
            return (GetAudioSource(audioClipName, true) != null);
        }

        /// <summary>
        /// Use this method to determine, whether any audio source has paused clip.
        /// </summary>
        /// <param name="source">The audio source to be checked.</param>
        public bool IsPaused(AudioSource source)
        {
            return (!source.isPlaying && source.time > 0);
        }

        /// <summary>
        /// Use this method to play an audio clip from a specific pool, if that pool's volume and EnableSound are set are true.
        /// </summary>
        /// <param name="poolId">The pool where the AudioSource belongs.</param>
        /// <param name="clip">The audio clip to be played.</param>
        /// <param name="config">Configurations for the playback: 
        /// playback type (ignore replay, force replay, mix), 
        /// looping status, delay, volume, transform.</param>
        public void Play(string poolId, AudioClip clip,
            Configuration config = null)
        {
            if (!IsEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(poolId))
            {
                poolId = DefaultPool;
            }
            if (config == null)
            {
                config = new Configuration();
            }
            PlaybackType playbackType = config.PlaybackType;
            float volume = config.Volume;
            ulong delay = config.Delay;
            bool isLooping = config.IsLooping;

            Action<AudioSource> SetAudioPlayback = delegate (AudioSource audioSource)
            {
                if(availablePools[poolId] != null)
                {
                    audioSource.volume = volume * availablePools[poolId].Volume;
                }
                else
                {
                    audioSource.volume = volume;
                }
                audioSource.loop = isLooping;
                audioSource.Play(delay);
            };

            Transform sourceTransform = (config.Transform == null) ? transform : config.Transform;
            AudioSource audioSourcePlaying = (sourceTransform == null) ?
                GetAudioSource(poolId, clip, true)
                : GetAudioSource(sourceTransform, poolId, clip, true);

            bool isClipPlaying = (audioSourcePlaying != null);
            if (isClipPlaying)
            {
                if (playbackType == PlaybackType.IgnoreReplay && isClipPlaying)
                {
#if UNITY_EDITOR          
                    Debug.Log(string.Format("{0} clip is not played from a {1} pool becasue the clip is playing and playbackType parameter is set to {2}", clip.name, poolId, playbackType));
#endif
                    return;
                }
                if (playbackType == PlaybackType.ForceReplay && isClipPlaying)
                {
                    // Stops the active AudioSource from playing.
                    audioSourcePlaying.Stop();
                    // Plays the audio clip in the same AudioSource.
                    SetAudioPlayback.Invoke(audioSourcePlaying);
#if UNITY_EDITOR
                    Debug.Log(string.Format("Stop playing the clip in {0} pool and start playing it without a queue.", poolId));
#endif
                    return;
                }
            }
            AudioSource availableAudioSource = GetAudioSource(sourceTransform, poolId, clip, false);
            AudioSource audioSource = (availableAudioSource == null) ? GetAvailableSource(sourceTransform, poolId, clip) : availableAudioSource;
            if (audioSource == null)
            {
                Debug.LogWarning(string.Format("Cannot play clip {0} because there are no available audio sources.", clip.name));
                return;
            }
            SetAudioPlayback.Invoke(audioSource);
        }

        /// <summary>
        /// Use this method to play an audio clip from a specific pool, if that pool's volume and EnableSound are set are true.
        /// </summary>
        /// <param name="poolId">The pool where the AudioSource belongs.</param>
        /// <param name="clipName">The audio clip name to be played.</param>
        /// <param name="config">Configurations for the playback: transform, volume, delay, looping status and playback type.</param>
        public void Play(string poolId, string clipName, 
            Configuration config = null)
        {
            if (!IsEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(poolId))
            {
                poolId = DefaultPool;
            }
            if (config == null)
            {
                config = new Configuration();
            }
            PlaybackType playbackType = config.PlaybackType;
            float volume = config.Volume;
            ulong delay = config.Delay;
            bool isLooping = config.IsLooping;

            Action<AudioSource> SetAudioPlayback = delegate (AudioSource audioSource)
            {
                audioSource.volume = volume * availablePools[poolId].Volume;
                audioSource.loop = isLooping;
                audioSource.Play(delay);
            };

            Transform sourceTransform = (config.Transform == null) ? transform : config.Transform;
            AudioSource audioSourcePlaying = (sourceTransform == null) ?
                GetAudioSource(poolId, clipName, true)
                : GetAudioSource(sourceTransform, poolId, clipName, true);

            bool isClipPlaying = (audioSourcePlaying != null);
            if (isClipPlaying)
            {
                if (playbackType == PlaybackType.IgnoreReplay)
                {
#if UNITY_EDITOR
                    Debug.Log(string.Format("{0} clip is not played from a {1} pool becasue the clip is playing and playbackType parameter is set to {2}", clipName, poolId, playbackType));
#endif
                    return;
                }
                if (playbackType == PlaybackType.ForceReplay && isClipPlaying)
                {
                    // Stops the active AudioSource from playing.
                    audioSourcePlaying.Stop();
                    // Plays the audio clip in the same AudioSource.
                    SetAudioPlayback.Invoke(audioSourcePlaying);
#if UNITY_EDITOR
                    Debug.Log(string.Format("Stop playing the clip in {0} pool and start playing it without a queue.", poolId));
#endif
                    return;
                }
            }

            AudioSource availableAudioSource = GetAudioSource(sourceTransform, poolId, clipName, false);
            if (availableAudioSource == null)
            {
                Debug.LogWarning(string.Format("Cannot play {0} clip, because it is not referenced by any existing audio sources.", clipName));
                return;
            }
            SetAudioPlayback.Invoke(availableAudioSource);
        }

        /// <summary>
        /// Use this method to play an audio clip from a default AudioSources pool.
        /// </summary>
        /// <param name="clipName">The audio clip name to be played.</param>
        /// <param name="config">Configurations for the playback: transform, volume, delay, looping status and playback type.</param>
        public void Play(string clipName, Configuration config = null)
        {
            Play(null, clipName, config);
        }

        /// <summary>
        /// Use this method to play an audio clip from a default AudioSources pool.
        /// </summary>
        /// <param name="clip">The audio clip to be played.</param>
        /// <param name="config">Configurations for the playback: transform, volume, delay, looping status and playback type.</param>
        public void Play(AudioClip clip, Configuration config = null)
        {
            Play(null, clip, config);
        }

        /// <summary>
        /// Use this method to pause/unpause a clip playback in all audio sources.
        /// </summary>
        /// <param name="isEnabled">Enables or disables pausing.</param>
        /// <param name="clip">A clip that should be paused/unpaused.</param>
        public void Pause(bool isEnabled, AudioClip clip, string poolId = null)
        {
            Pause(isEnabled, clip.name, poolId);
        }

        /// <summary>
        /// <para>Use this method to pause/unpause a clip playback in all audio sources.</para>
        /// <para>If a null reference is passed, pauses all audio clips.</para> 
        /// </summary>
        /// <param name="isEnabled">Enables or disables pausing.</param>
        /// <param name="clipName">If a valid clip name is passed and there is an AudioSource playing a clip with that name, clip playback gets paused.</param>
        public void Pause(bool isEnabled = true, string clipName = null, string poolId = null)
        {
            bool isClipNameSet = !string.IsNullOrEmpty(clipName);
            bool isPoolIdSet = !string.IsNullOrEmpty(poolId);
            bool wasClipFound = false;

            if (isPoolIdSet && isClipNameSet)
            {
                if (!availablePools.ContainsKey(poolId))
                {
                    Debug.LogWarning(string.Format("Cannot pause clip {0} at a non-existent pool {1}", clipName, poolId));
                    return;
                }

                foreach (AudioSource source in availablePools[poolId].AudioSources.Where(s =>
                s != null && s.clip != null && s.clip.name == clipName))
                {
                    wasClipFound = true;
                    if (isEnabled && source.isPlaying)
                    {
                        source.Pause();
                    }
                    else if (!isEnabled && IsPaused(source))
                    {
                        source.Play();
                    }
                }

                if (!wasClipFound)
                {
                    Debug.LogWarning(string.Format("Cannot pause non-existent clip {0} of pool {1}.", clipName, poolId));
                }
            }
            else if(isPoolIdSet)
            {
                PausePool(poolId, isEnabled);
            }
            else if (isClipNameSet)
            {
                PauseClip(clipName, isEnabled);
            }
            else
            {
                PauseAll(isEnabled);
            }
        }

        /// <summary>
        /// Use this method to pause/unpause a source transform playback in all audio sources.
        /// </summary>
        /// <param name="isEnabled">Enables or disables pausing.</param>
        /// <param name="sourceTransform">A transform that should be paused/unpaused.</param>
        public void PauseTransform(Transform sourceTransform = null, bool isEnabled = true)
        {
            if (sourceTransform == null)
                sourceTransform = transform;

            foreach (Pool pool in availablePools.Values)
            {
                if (isEnabled)
                {
                    foreach (AudioSource source in pool.AudioSources.Where(s => s != null && s.isPlaying && s.transform == sourceTransform))
                    {
                        source.Pause();
                    }
                }
                else
                {
                    foreach (AudioSource source in pool.AudioSources.Where(s => s != null && IsPaused(s) && s.transform == sourceTransform))
                    {
                        source.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Use this method to pause/unpause all audio sources playback.
        /// </summary>
        /// <param name="isEnabled">Enables or disables pausing.</param>
        public void PauseAll(bool isEnabled = true)
        {
            foreach (Pool pool in availablePools.Values)
            {
                if (isEnabled)
                {
                    foreach (AudioSource source in pool.AudioSources.Where(s => s != null && s.isPlaying))
                    {
                        source.Pause();
                    }
                }
                else
                {
                    foreach (AudioSource source in pool.AudioSources.Where(s => s != null && IsPaused(s)))
                    {
                        source.Play();
                    }
                }
            }
        }

        /// <summary>
        /// <para>Use this method to pause/unpause a pool of audio sources.</para> 
        /// </summary>
        /// <param name="poolId">The id of the pool to be paused.</param>
        /// <param name="isEnabled">Enables or disables pausing.</param>
        public void PausePool(string poolId = null, bool isEnabled = true)
        {
            if (string.IsNullOrEmpty(poolId))
            {
                poolId = DefaultPool;
            }
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogWarning(string.Format("Cannot pause a non-existent pool {0}", poolId));
                return;
            }
            if (isEnabled)
            {
                foreach (AudioSource source in availablePools[poolId].AudioSources.Where(s => s != null && s.isPlaying))
                {
                    source.Pause();
                }
            }
            else
            {
                foreach (AudioSource source in availablePools[poolId].AudioSources.Where(s => s != null && IsPaused(s)))
                {
                    source.Play();
                }
            }
        }

        /// <summary>
        /// <para>Use this method to pause/unpause a clip playback in all audio sources.</para> 
        /// </summary>
        /// <param name="clipName">The name of the clip to be paused.</param>
        /// <param name="isEnabled">Enables or disables pausing.</param>
        public void PauseClip(string clipName, bool isEnabled = true)
        {
            foreach (Pool pool in availablePools.Values)
            {
                foreach (AudioSource source in pool.AudioSources.Where(s => s != null && s.clip != null && s.clip.name == clipName))
                {
                    if (isEnabled && source.isPlaying)
                    {
                        source.Pause();
                    }
                    else if (!isEnabled && IsPaused(source))
                    {
                        source.Play();
                    }
                }
            }

            if (!ContainsAudioClip(clipName))
            {
                Debug.LogWarning(string.Format("Could not pause non-existent clip {0}.", clipName));
            }
        }


        /// <summary>
        /// Use this method to stop a clip.
        /// </summary>
        /// <param name="clip">The clip to be stopped.</param>
        public void Stop(AudioClip clip)
        {
            Stop(clip.name);
        }

        /// <summary>
        /// Use this method to stop a clip by a name from all available pools.
        /// </summary>
        /// <param name="clipName">The name of the clip to be stopped.</param>
        public void Stop(string clipName)
        {
            bool wasClipFound = false;
            foreach (Pool pool in availablePools.Values)
            {
                foreach (AudioSource source in pool.AudioSources.Where(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying))
                {
                    wasClipFound = true;
                    source.Stop();
                }
            }

            if (!wasClipFound)
            {
                Debug.LogWarning(string.Format("Could not find clip {0} to stop in any pool.", clipName));
                return;
            }
        }

        /// <summary>
        /// Use this method to stop an clip in a specific pool.
        /// </summary>
        /// <param name="poolId">The pool where the clip should be stopped.</param>
        /// <param name="clip">The clip to be stopped.</param>
        public void Stop(string poolId, AudioClip clip)
        {
            Stop(poolId, clip.name);
        }
        /// <summary>
        /// Use this method to stop a clip by a name in a specific pool.
        /// </summary>
        /// <param name="poolId">The pool where the clip should be stopped.</param>
        /// <param name="clipName">The name of the clip to be stopped.</param>
        public void Stop(string poolId, string clipName)
        {
            if (!availablePools.ContainsKey(poolId))
            {
                Debug.LogError(string.Format("Cannot stop clip {0} of a non-existent pool {1}.", clipName, poolId));
                return;
            }

            Pool pool = availablePools[poolId];
            bool wasClipFound = false;
            foreach (AudioSource source in pool.AudioSources.Where(s => s != null && s.clip != null && s.clip.name == clipName && s.isPlaying))
            {
                wasClipFound = true;
                source.Stop();
            }

            if (!wasClipFound)
            {
                Debug.LogWarning(string.Format("Cannot find clip {0} to stop in pool {1}.", clipName, poolId));
                return;
            }
        }

        /// <summary>
        /// Use this method to get an AudioClip by its name.
        /// </summary>
        /// <param name="clipName">An audio clip's name.</param>
        /// <returns>Returns an AudioClip from an available AudioSource's reference.</returns>
        public AudioClip GetAudioClipByName(string clipName)
        {
            AudioSource source = null;
            foreach (Pool pool in availablePools.Values)
            {
                source = pool.AudioSources.Find(s => s != null && s.clip != null && s.clip.name == clipName);
                if (source == null)
                {
                    continue;
                }
                return source.clip;
            }

            if (source == null)
            {
                Debug.LogWarning(string.Format("Could not find non-existent clip {0}.", clipName));
            }

            return null;
        }

        /// <summary>
        /// Use this method to check if there is an AudioClip with a specific name.
        /// </summary>
        /// <param name="clipName">The name of a clip to be checked.</param>
        /// <returns>Returns a flag showing if there is a clip with such a name.</returns>
        public bool ContainsAudioClip(string clipName)
        {
            AudioSource source = null;
            foreach (Pool pool in availablePools.Values)
            {
                source = pool.AudioSources.Find(s => s != null && s.clip != null && s.clip.name == clipName);
                if (source == null)
                {
                    continue;
                }
                return true;
            }

            return false;
        }
    }
}
