/*
 * Runs the countdown that ends a pause. It asks the beat controller to resume at a DSP time three
 * seconds from now. On each progress callback it shows the rounded-up value with a punch-scale pop
 * and a sound. Once that resume task completes, it follows the resume link.
 */
using System;
using Arbor;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using MornBeat;
using MornGlobal;
using MornUGUI;
using MornUtil;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class GamePauseCountDownState : StateBehaviour
    {
        [SerializeField] private StateLink _resumeStateLink;

        [SerializeField]
        private TMP_Text _countDownText;

        [Inject] private MornBeatControllerMono _beatController;

        [Inject] private CommonSeSource _seSource; 

        private Vector3 _originalScale;
        public override async void OnStateBegin()
        {
            _originalScale = _countDownText.transform.localScale;
            _countDownText.transform.DOPunchScale(_originalScale * 0.2f, 0.1f, 10, 1); //パンチスケールで拡大縮小を繰り返す
            // 3秒後に再開
            await _beatController.ResumeAsync(AudioSettings.dspTime + 3, currentTime =>
            {
                // Only reacts when the rounded-up value differs from the text already shown, so
                // the pop and sound fire once per whole number: values 2.4 and 2.1 both round up
                // to "3" and trigger nothing the second time.
                if (_countDownText.text != Mathf.CeilToInt(currentTime).ToString())
                {

                    //テキストがなくなったら
                    if (Mathf.CeilToInt(currentTime) == 0)
                    {
                        // Reaching zero clears the text without a pop or sound.
                        _countDownText.text = null;
                    }
                    else
                    {
                        _countDownText.text = Mathf.CeilToInt(currentTime).ToString();
                        _countDownText.transform.DOPunchScale(_originalScale * 0.2f, 0.1f, 10, 1); //パンチスケールで拡大縮小を繰り返す
                        _seSource.Play(MornGlobal.MornGlobalBase<MomottoGlobal>.I.ButtonChangeClip);
                    }
                        
                }
            }, CancellationTokenOnEnd);
            Transition(_resumeStateLink);
        }
    }
}
