// Library replacement (working): a full-screen image faded to opaque or clear over frames.
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace MornScreenFade
{
    public interface IMornScreenFade
    {
        UniTask FadeFillAsync(CancellationToken ct);
        UniTask FadeClearAsync(CancellationToken ct);
    }

    public class MornScreenFadeImage : MonoBehaviour, IMornScreenFade
    {
        [SerializeField] private Image _image;
        [SerializeField] private float _duration = 0.3f;

        private int _fadeId;

        public UniTask FadeFillAsync(CancellationToken ct) => WaitAsync(FadeAsync(1f), ct);
        public UniTask FadeClearAsync(CancellationToken ct) => WaitAsync(FadeAsync(0f), ct);

        /// <summary>Finishes when the fade does; throws when cancelled (the fade itself runs on).</summary>
        private static async UniTask WaitAsync(UniTask fade, CancellationToken ct)
        {
            while (!fade.IsCompleted) await UniTask.Yield(ct);
        }

        /// <summary>Tweens to the alpha over the duration; a newer fade takes over.</summary>
        private async UniTask FadeAsync(float alpha)
        {
            var id = ++_fadeId;
            var from = _image.color.a;
            var start = Time.time;
            while (Time.time - start < _duration)
            {
                SetAlpha(Mathf.Lerp(from, alpha, (Time.time - start) / _duration));
                await UniTask.Yield();
                if (id != _fadeId) return;
            }

            SetAlpha(alpha);
        }

        private void SetAlpha(float alpha)
        {
            var c = _image.color;
            c.a = alpha;
            _image.color = c;
        }
    }
}
