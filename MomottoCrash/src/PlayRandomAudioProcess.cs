/*
 * Arbor process that plays one random voice clip and reports progress as the share of the clip
 * that has elapsed. When the player has the clear flag registered, it plays a normal clip with 70%
 * probability and a clear clip otherwise; players without the flag only hear normal clips. As a
 * title call it plays only while OnePlaySaveHolder.NeedTitleCall is set, and it clears that flag
 * after playing.
 */
using System.Collections.Generic;
using MornArbor;
using MornSave;
using MornUtil;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class PlayRandomAudioProcess : ProcessBase
    {
        [SerializeField] private MornSaveFlag _clearFlag;

        [SerializeField] private AudioSource _voiceSource;
        [SerializeField] private AudioClip[] _clearClips;
        [SerializeField] private AudioClip[] _normalClips;
        [SerializeField] private bool _isTitleCall;
        [Inject] private SaveManager _saveManager;
        [Inject] private OnePlaySaveHolder _onePlaySaveHolder;
        private float _duration;
        private float _endtime;

        /// <summary>
        /// Elapsed share of the duration, clamped to 0..1. For example, with a duration of 2 and
        /// 0.5 seconds left, (2 - 0.5) / 2 = 0.75.
        /// </summary>
        public override float Progress => Mathf.Clamp01((_duration - (_endtime - Time.time)) / _duration);

        public override void OnStateBegin()
        {
            if (_isTitleCall && !_onePlaySaveHolder.NeedTitleCall)
            {
                // With no title call needed, nothing plays and the process only waits one second,
                // so the Progress calculation still has a non-zero duration.
                _duration = 1f;
                _endtime = Time.time + 1f;
                return;
            }

            var list = new List<AudioClip>();
            if (_saveManager.Current.IsRegistered(_clearFlag))
            {
                // クリアしたことがあればノーマルを鳴らす確率が70%
                if (Random.value < 0.7f)
                {
                    list.AddRange(_normalClips);
                }
                else
                {
                    list.AddRange(_clearClips);
                }
            }
            else
            {
                list.AddRange(_normalClips);
            }

            // Duration comes from the chosen clip, so Progress reaches 1 exactly when the clip
            // should end.
            _voiceSource.clip = list.RandomValue();
            _voiceSource.Play();
            _duration = _voiceSource.clip.length;
            _endtime = Time.time + _duration;
            
            if (_isTitleCall)
            {
                _onePlaySaveHolder.NeedTitleCall = false;
            }
        }
    }
}
