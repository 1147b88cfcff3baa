/*
 * A ScriptableObject asset of option settings: bounds and step sizes for the high-speed rate and
 * timing offset, selectable resolutions and languages, a sample voice clip, and the volume types
 * for BGM, movie, SE and voice.
 */
using Cysharp.Threading.Tasks;
using MornSound;
using MornUtil;
using UnityEngine;
using VContainer;
using VContainer.Unity;


namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "OptionDatabase", menuName = "Scriptable Objects/OptionDatabase")]
    public class OptionDatabase : ScriptableObject
    {
        [Header("演奏オプション")] public float HighSpeedRateMax = 5;
        public float HighSpeedRateMin = 0.5f;
        public float HighSpeedRateStep = 0.5f;
        public float TimingOffsetRateMax = 2;
        /// <summary>
        /// With these defaults, the timing offset runs from -2 to 2 in 0.01 steps, which gives 401
        /// settings.
        /// </summary>
        public float TimingOffsetRateMin = -2;
        public float TimingOffsetRateStep = 0.01f;

        public Vector2[] _resolution;
        public string[] _language;
        public AudioClip _sampleVoiceClip;
        public MornSoundVolumeType Bgm;
        public MornSoundVolumeType Movie;
        public MornSoundVolumeType Se;
        public MornSoundVolumeType Voice;
    }
}
