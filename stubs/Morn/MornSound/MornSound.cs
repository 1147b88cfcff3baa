// Library replacement (working): play helpers, the shared sources per type, and the volume keys.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MornSound
{
    public static class MornSoundUtil
    {
        /// <summary>Sets clip and volume and plays; a null clip does nothing.</summary>
        public static void MornPlay(AudioSource source, AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            source.clip = clip;
            source.volume = volumeScale;
            source.Play();
        }

        public static void MornPlayOneShot(AudioSource source, AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            source.PlayOneShot(clip, volumeScale);
        }
    }

    public enum MornSoundSourceType
    {
        Bgm,
        Se,
        Voice,
    }

    /// <summary>One AudioSource per type, kept for the whole run.</summary>
    public sealed class MornSoundSourceCtrl
    {
        private static MornSoundSourceCtrl _instance;
        private readonly Dictionary<MornSoundSourceType, AudioSource> _sources = new();
        private readonly GameObject _root = new(nameof(MornSoundSourceCtrl));

        static MornSoundSourceCtrl()
        {
            EngineLoop.OnReset += () => _instance = null;
        }

        private MornSoundSourceCtrl()
        {
            UnityEngine.Object.DontDestroyOnLoad(_root);
        }

        public static MornSoundSourceCtrl I => _instance ??= new MornSoundSourceCtrl();

        public AudioSource GetSource(MornSoundSourceType type)
        {
            if (!_sources.TryGetValue(type, out var source) || source == null)
                _sources[type] = source = _root.AddComponent<AudioSource>();
            return source;
        }
    }

    /// <summary>A volume entry's save key.</summary>
    [Serializable]
    public class MornSoundVolumeType
    {
        [SerializeField] private string _key;

        public MornSoundVolumeType()
        {
        }

        public MornSoundVolumeType(string key)
        {
            _key = key;
        }

        public string Key => _key;
    }

    public interface IMornSoundVolumeSaver
    {
        float Load(MornSoundVolumeType key);
        void Save(MornSoundVolumeType key, float volumeRate);
    }

    public sealed class MornSoundVolumeCore
    {
        private readonly IMornSoundVolumeSaver _saver;

        public MornSoundVolumeCore(IMornSoundVolumeSaver saver)
        {
            _saver = saver;
        }
    }
}
