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

        public UniTask FadeFillAsync(CancellationToken ct) => FadeAsync(1f, ct);
        public UniTask FadeClearAsync(CancellationToken ct) => FadeAsync(0f, ct);

        /// <summary>Finishes when the alpha is reached; throws when cancelled.</summary>
        private async UniTask FadeAsync(float alpha, CancellationToken ct)
        {
            var from = _image.color.a;
            var start = Time.time;
            while (Time.time - start < _duration)
            {
                SetAlpha(Mathf.Lerp(from, alpha, (Time.time - start) / _duration));
                await UniTask.Yield(ct);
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
