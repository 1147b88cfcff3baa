// Library replacement (working): the beat clock on AudioSettings.dspTime, playback, pause/resume and the tick events.
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace MornBeat
{
    /// <summary>The tick sent by OnBeat.</summary>
    public readonly struct MornBeatTimingInfo
    {
        public MornBeatTimingInfo(int currentTick)
        {
            CurrentTick = currentTick;
        }

        /// <summary>Tick index, numbered like the chart characters and GetBeatTiming.</summary>
        public int CurrentTick { get; }
    }

    /// <summary>What StartAsync plays, and for how long.</summary>
    public sealed class MornBeatStartInfo
    {
        public MornBeatMemoSo BeatMemo { get; set; }

        /// <summary>Cancelling it stops the audio and the clock.</summary>
        public CancellationToken Ct { get; set; }
    }

    /// <summary>
    /// Plays a memo on an AudioSource and sends its ticks. MusicPlayingTime counts seconds from the start
    /// of playback (IntroClip's start when there is one, else Clip's), paused time left out.
    /// </summary>
    public sealed class MornBeatPlayModule
    {
        private readonly Subject<MornBeatTimingInfo> _onBeat = new();
        private readonly Subject<Unit> _onInitializeBeat = new();
        private AudioSource _source;
        private MornBeatMemoSo _memo;
        private CancellationTokenRegistration _ctRegistration;
        private double _startDsp, _holdDsp, _pausedTotal, _introLength;
        private int _session, _nextTick;
        private bool _running, _paused, _inIntro;

        /// <summary>Every tick once, in order, when MusicPlayingTime reaches its timing; none while paused.</summary>
        public IObservable<MornBeatTimingInfo> OnBeat => _onBeat;

        /// <summary>Sent once per StartAsync, when playback begins.</summary>
        public IObservable<Unit> OnInitializeBeat => _onInitializeBeat;

        /// <summary>Seconds since playback started, paused time left out; frozen while paused or stopped.</summary>
        public double MusicPlayingTime =>
            (_running && !_paused ? AudioSettings.dspTime : _holdDsp) - _startDsp - _pausedTotal;

        internal async UniTask StartAsync(MornBeatStartInfo info, AudioSource source)
        {
            if (info?.BeatMemo == null) throw new ArgumentException("MornBeatStartInfo.BeatMemo is null.");
            info.Ct.ThrowIfCancellationRequested();
            Stop();
            var session = ++_session;
            _memo = info.BeatMemo;
            _source = source;
            _nextTick = 0;
            _pausedTotal = 0;
            _paused = false;
            _running = true;
            _startDsp = AudioSettings.dspTime;
            var intro = _memo.IntroClip;
            _inIntro = intro != null;
            _introLength = _inIntro ? intro.length : 0;
            _source.clip = _inIntro ? intro : _memo.Clip;
            _source.PlayScheduled(_startDsp);
            if (info.Ct.CanBeCanceled)
                _ctRegistration = info.Ct.Register(() =>
                {
                    if (session == _session) Stop();
                });
            _onInitializeBeat.OnNext(Unit.Default);
            // Playback has started once the device clock has moved past the scheduled start.
            while (_running && session == _session && AudioSettings.dspTime <= _startDsp)
                await UniTask.Yield(info.Ct);
        }

        /// <summary>Freezes the clock and pauses the audio.</summary>
        internal void Pause()
        {
            if (!_running || _paused) return;
            _paused = true;
            _holdDsp = AudioSettings.dspTime;
            _source.Pause();
        }

        /// <summary>Calls onWait with the seconds left each frame, then 0; resumes as of resumeDspTime.</summary>
        internal async UniTask ResumeAsync(double resumeDspTime, Action<float> onWait, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var session = _session;
            while (AudioSettings.dspTime < resumeDspTime)
            {
                onWait?.Invoke((float)(resumeDspTime - AudioSettings.dspTime));
                await UniTask.Yield(ct);
            }

            onWait?.Invoke(0f);
            if (session != _session || !_running || !_paused) return;
            // The clock restarts at resumeDspTime; the audio is set to the same position.
            _pausedTotal += resumeDspTime - _holdDsp;
            _paused = false;
            _source.UnPause();
            if (_source.isPlaying) _source.time = (float)(MusicPlayingTime - (_inIntro ? 0 : _introLength));
        }

        /// <summary>Stops the audio and the clock.</summary>
        internal void Stop()
        {
            var registration = _ctRegistration;
            _ctRegistration = default;
            registration.Dispose();
            if (!_running) return;
            if (!_paused) _holdDsp = AudioSettings.dspTime;
            _running = false;
            _paused = false;
            if (_source != null) _source.Stop();
        }

        /// <summary>Once a frame: switches from the intro to the clip and sends the ticks that are due.</summary>
        internal void Update()
        {
            if (!_running || _paused) return;
            var session = _session;
            var time = MusicPlayingTime;
            if (_inIntro && time >= _introLength)
            {
                _inIntro = false;
                _source.clip = _memo.Clip;
                if (_source.clip != null)
                {
                    _source.Play();
                    _source.time = (float)(time - _introLength);
                }
            }

            while (_running && !_paused && session == _session && _memo.GetBeatTiming(_nextTick) <= time)
                _onBeat.OnNext(new MornBeatTimingInfo(_nextTick++));
        }
    }

    /// <summary>
    /// The beat controller: plays on the AudioSource of its own GameObject (added if missing). Its ticks go
    /// out before the lifetime scopes' Update, which reads the input they set.
    /// </summary>
    [DefaultExecutionOrder(-6000)]
    public class MornBeatControllerMono : MonoBehaviour
    {
        private readonly MornBeatPlayModule _playModule = new();

        /// <summary>The same module for the controller's life; subscribe before StartAsync.</summary>
        public MornBeatPlayModule PlayModule => _playModule;

        /// <summary>Plays the memo from tick 0; completes once playback has started.</summary>
        public UniTask StartAsync(MornBeatStartInfo info) => _playModule.StartAsync(info, GetSource());

        /// <summary>Pauses audio and clock; the flag is accepted and ignored.</summary>
        public void Pause(bool flag) => _playModule.Pause();

        /// <summary>Counts down to resumeDspTime (onWait gets the seconds left, finally 0), then resumes.</summary>
        public UniTask ResumeAsync(double resumeDspTime, Action<float> onWait, CancellationToken ct) =>
            _playModule.ResumeAsync(resumeDspTime, onWait, ct);

        private AudioSource GetSource()
        {
            var source = GetComponent<AudioSource>();
            return source != null ? source : gameObject.AddComponent<AudioSource>();
        }

        private void Update() => _playModule.Update();

        private void OnDestroy() => _playModule.Stop();
    }
}
