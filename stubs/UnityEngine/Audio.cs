// Engine stand-in (plain): audio as a silent device. A playing AudioSource's time advances with frames
// and it stops at the clip's end unless it loops; LoadAudioData finishes on the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed,
    }

    /// <summary>A blank clip; the host sets its length.</summary>
    public class AudioClip : Object
    {
        private static readonly List<AudioClip> _loading = new();

        static AudioClip()
        {
            EngineLoop.DeviceStep += _ =>
            {
                foreach (var c in _loading.ToArray()) c.loadState = AudioDataLoadState.Loaded;
                _loading.Clear();
            };
            EngineLoop.OnReset += () => _loading.Clear();
        }

        /// <summary>
        /// Here length is a plain settable property that defaults to 1 second; in Unity it is
        /// read-only and comes from the clip's audio data.
        /// </summary>
        public float length { get; set; } = 1f;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;

        public bool LoadAudioData()
        {
            if (loadState == AudioDataLoadState.Loaded) return true;
            loadState = AudioDataLoadState.Loading;
            if (!_loading.Contains(this)) _loading.Add(this);
            return true;
        }

        public bool UnloadAudioData()
        {
            _loading.Remove(this);
            loadState = AudioDataLoadState.Unloaded;
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> _all = new();
        private bool _paused;
        private double _scheduledStart = -1;

        /// <summary>One-shots played so far, with their volume (stand-in only).</summary>
        public List<(AudioClip clip, float volume)> OneShots { get; private set; } = new();

        static AudioSource()
        {
            EngineLoop.DeviceStep += dt =>
            {
                foreach (var s in _all.ToArray()) s.Advance(dt);
            };
            EngineLoop.OnReset += () => _all.Clear();
        }

        public AudioSource()
        {
            _all.Add(this);
        }

        /// <summary>A copy made by Instantiate plays on its own.</summary>
        internal override void ResetRuntimeState()
        {
            base.ResetRuntimeState();
            OneShots = new List<(AudioClip clip, float volume)>();
            _all.Add(this);
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }

        public void Play()
        {
            time = 0;
            _paused = false;
            _scheduledStart = -1;
            isPlaying = clip != null;
        }

        /// <summary>Starts when AudioSettings.dspTime reaches the given time.</summary>
        public void PlayScheduled(double dspTime)
        {
            time = 0;
            _paused = false;
            _scheduledStart = dspTime;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            _paused = false;
            time = 0;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            _paused = true;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            isPlaying = true;
        }

        /// <summary>
        /// In this stub a one-shot is only recorded in OneShots, with no sound and no effect on
        /// isPlaying or time; Unity plays the clip over the source's own sound.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) => OneShots.Add((c, volumeScale));

        private void Advance(float dt)
        {
            if (IsDestroyed)
            {
                _all.Remove(this);
                return;
            }

            if (!isPlaying || clip == null) return;
            if (_scheduledStart >= 0)
            {
                var start = _scheduledStart;
                if (AudioSettings.dspTime <= start) return;
                _scheduledStart = -1;
                time = (float)(AudioSettings.dspTime - start);
            }
            else
            {
                time += dt;
            }

            if (time < clip.length) return;
            if (loop && clip.length > 0)
            {
                time %= clip.length;
                return;
            }

            time = 0;
            isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new();

        /// <summary>
        /// Any name is accepted and true is returned here; Unity returns false when the mixer
        /// exposes no parameter by that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        /// <summary>
        /// A name never passed to SetFloat gives false here, while Unity reads an exposed
        /// parameter's current value even when it was never set.
        /// </summary>
        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
