/*
 * Shows and hides a cut-in by cross-fading the Animator to the show or hide clip, and the _isShown
 * flag makes repeated show or hide calls do nothing. Show5Combo and Miss also start a timer that
 * hides the cut-in after 2 or 1 seconds, while ShowNeko shows it with no timer. Each new timer
 * cancels the earlier one, so the latest call decides when the hide happens.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public sealed class CutInController : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private AnimationClip _showClip;
        [SerializeField] private AnimationClip _hideClip;
        [SerializeField] private Sprite[] _perfectFace;
        [SerializeField] private Sprite[] _nekoFace;
        [SerializeField] private Sprite[] _missFace;
        [SerializeField] private SpriteRenderer _backRenderer;
        [SerializeField] private Sprite _perfectBack;
        [SerializeField] private Sprite _missBack;
        private bool _isShown;
        private CancellationTokenSource _cts;

        [Inject] GameService _gameService;

        /// <summary>
        /// These arrays are indexed by the integer value of the current character, so each array
        /// needs an entry for every character value.
        /// </summary>
        private Sprite GetPerfectFace()
        {
            return _perfectFace[(int)_gameService.CurrentCharacter];
        }

        private Sprite GetNekoFace()
        {
            return _nekoFace[(int)_gameService.CurrentCharacter];
        }

        private Sprite GetMissFace()
        {
            return _missFace[(int)_gameService.CurrentCharacter];
        }

        public void Show5Combo()
        {
            if (!_isShown)
            {
                _animator.CrossFadeInFixedTime(_showClip.name, 0);
                _isShown = true;
            }

            AutoHideAsync(2).Forget();
        }

        public void ShowNeko()
        {
            if (!_isShown)
            {
                _animator.CrossFadeInFixedTime(_showClip.name, 0);
                _isShown = true;
            }
        }

        private async UniTaskVoid AutoHideAsync(float seconds)
        {
            // Cancelling the earlier source stops its pending delay before it reaches Hide; for
            // example, Show5Combo followed by Miss 0.5s later hides 1s after Miss, not 2s after
            // Show5Combo.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            await UniTask.Delay(System.TimeSpan.FromSeconds(seconds), cancellationToken: _cts.Token);
            Hide();
        }

        public void Hide()
        {
            if (_isShown)
            {
                _animator.CrossFadeInFixedTime(_hideClip.name, 0);
                _isShown = false;
            }
        }

        public void Miss(out bool toHide)
        {
            // The out value is set to false on every call.
            toHide = false;
            if (!_isShown)
            {
                _animator.CrossFadeInFixedTime(_showClip.name, 0);
                _isShown = true;
            }

            AutoHideAsync(1).Forget();
        }
    }
}
