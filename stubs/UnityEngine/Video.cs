// Engine stand-in (plain): video as a silent device. Prepare finishes on the next frame; while playing,
// time and frame advance with frames and loopPointReached fires at the clip's end.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    /// <summary>A blank clip; the host sets its frame count and rate.</summary>
    public class VideoClip : Object
    {
        public ulong frameCount { get; set; } = 60;
        public double frameRate { get; set; } = 30;
        public double length => frameRate > 0 ? frameCount / frameRate : 0;
    }

    public class VideoPlayer : Behaviour
    {
        private static readonly List<VideoPlayer> _all = new();
        private bool _preparing;
        private long _frame = -1;
        private VideoClip _clip;

        static VideoPlayer()
        {
            EngineLoop.DeviceStep += dt =>
            {
                foreach (var v in _all.ToArray()) v.Advance(dt);
            };
            EngineLoop.OnReset += () => _all.Clear();
        }

        public VideoPlayer()
        {
            _all.Add(this);
        }

        /// <summary>A copy made by Instantiate plays on its own.</summary>
        internal override void ResetRuntimeState()
        {
            base.ResetRuntimeState();
            _all.Add(this);
        }

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        /// <summary>A new clip starts from its beginning: the player stops and is no longer prepared.</summary>
        public VideoClip clip
        {
            get => _clip;
            set
            {
                if (value != _clip) Stop();
                _clip = value;
            }
        }

        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        /// <summary>Setting the frame seeks: time follows it.</summary>
        public long frame
        {
            get => _frame;
            set
            {
                _frame = value;
                if (frameRate > 0) time = value / frameRate;
            }
        }

        public ulong frameCount => clip?.frameCount ?? 0;
        public double frameRate => clip?.frameRate ?? 0;
        public double length => clip?.length ?? 0;

        public void Prepare()
        {
            if (isPrepared) return;
            _preparing = true;
        }

        public void Play()
        {
            if (!isPrepared) Prepare();
            isPlaying = true;
        }

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            time = 0;
            _frame = -1;
        }

        private void Advance(float dt)
        {
            if (IsDestroyed)
            {
                _all.Remove(this);
                return;
            }

            if (_preparing)
            {
                _preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }

            if (!isPlaying || !isPrepared || clip == null) return;
            time += dt;
            _frame = (long)(time * clip.frameRate);
            if (_frame < (long)clip.frameCount) return;
            loopPointReached?.Invoke(this);
            if (isLooping)
            {
                time = 0;
                _frame = 0;
                return;
            }

            _frame = (long)clip.frameCount;
            isPlaying = false;
        }
    }
}
