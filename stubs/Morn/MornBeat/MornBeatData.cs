// Library replacement (working): beat charts (one character a tick), beat memos (per-tick timing) and clip loading.
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MornBeat
{
    /// <summary>The flags of one chart tick.</summary>
    public sealed class MornBeatAction<T> where T : struct, Enum
    {
        public MornBeatAction(T beatActionType)
        {
            BeatActionType = beatActionType;
        }

        public T BeatActionType { get; }
    }

    /// <summary>Turns chart text into tick flags through a character-to-mask table.</summary>
    public abstract class MornBeatConverterBase : ScriptableObject
    {
        /// <summary>Mask and chart character pairs.</summary>
        protected abstract (int, char)[] ConvertArray { get; }

        /// <summary>
        /// One character a tick, counted across lines; spaces, CR and LF are skipped. Unknown characters
        /// advance the tick. Only non-zero ticks are returned, in ascending order. Null chart: empty.
        /// </summary>
        public Dictionary<int, MornBeatAction<T>> GetDictionary<T>(TextAsset text) where T : struct, Enum
        {
            var result = new Dictionary<int, MornBeatAction<T>>();
            if (text == null)
            {
                Debug.LogWarning("[MornBeat] GetDictionary: chart is null.");
                return result;
            }

            var masks = new Dictionary<char, int>();
            foreach (var (mask, c) in ConvertArray) masks[c] = mask;
            var tick = 0;
            foreach (var c in text.text ?? "")
            {
                if (c == ' ' || c == '\r' || c == '\n') continue;
                if (masks.TryGetValue(c, out var mask) && mask != 0)
                    result.Add(tick, new MornBeatAction<T>((T)Enum.ToObject(typeof(T), mask)));
                tick++;
            }

            return result;
        }
    }

    /// <summary>A song: its clips and the time in seconds of every tick, from the start of playback.</summary>
    public class MornBeatMemoSo : ScriptableObject
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private AudioClip _introClip;
        [SerializeField] private List<float> _timingList = new();

        /// <summary>The song clip.</summary>
        public AudioClip Clip => _clip;

        /// <summary>Optional lead-in played before Clip; may be null.</summary>
        public AudioClip IntroClip => _introClip;

        /// <summary>
        /// Seconds of the tick from the start of playback (IntroClip's start when there is one).
        /// A tick outside the list is never reached: float.MaxValue.
        /// </summary>
        public float GetBeatTiming(int tick) =>
            _timingList != null && tick >= 0 && tick < _timingList.Count ? _timingList[tick] : float.MaxValue;

        /// <summary>Replaces the per-tick timing list (index = tick).</summary>
        public void OverrideTimingList(List<float> timings)
        {
            _timingList = timings == null ? new List<float>() : new List<float>(timings);
        }
    }

    /// <summary>Audio data loading for clips.</summary>
    public static class MornBeatUtil
    {
        /// <summary>Loads the clip's audio data and completes once it is no longer loading. Null-safe.</summary>
        public static async UniTask LoadAsync(AudioClip clip)
        {
            if (clip == null) return;
            clip.LoadAudioData();
            while (clip != null && clip.loadState == AudioDataLoadState.Loading) await UniTask.Yield();
        }

        /// <summary>Unloads the clip's audio data. Null-safe.</summary>
        public static UniTask UnloadAsync(AudioClip clip)
        {
            if (clip != null) clip.UnloadAudioData();
            return UniTask.CompletedTask;
        }
    }
}
