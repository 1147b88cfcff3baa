/*
 * The visual for one note: a sprite driven by an Animator, whose state, sorting order and sorting
 * layer are set by the notes logic. Per-frame calls set its position and draw order as it scrolls.
 * The outcome methods switch it to a final animation. The async ones finish only after their
 * effect, so the caller can then hand the object back to the pool.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using MornUtil;
using UnityEngine;

namespace MomottoCrash
{
    public class NoteObject : MonoBehaviour
    {
        [SerializeField] private GameObject _3dParent;
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private Animator _animator;

        [SerializeField] private SpriteRenderer _deathRenderer;
        [SerializeField] private string _3dBackLayer;
        [SerializeField] private string _3dFrontLayer;

        private static readonly int _blurIntensity = Shader.PropertyToID("_BlurIntensity");
        private float? _deathBaseAlpha;
        public CharacterType CharacterType { get; set; }

        /// <summary>
        /// Null or empty names are ignored. A zero-length CrossFade jumps straight to the state.
        /// The state's first letter is appended to the object name, so "1.25" becomes "1.25_I"
        /// after Idle.
        /// </summary>
        private void SetState(string stateName)
        {
            if (!string.IsNullOrEmpty(stateName))
            {
                _animator.CrossFade(stateName, 0f);
                gameObject.name = $"{gameObject.name}_{stateName[0]}";
            }
        }

        public void UpdateNote(float pressTime)
        {
            // The name is reset to the press time before SetState appends to it, so it does not
            // grow from frame to frame.
            gameObject.name = pressTime.ToString();
            // Later press times draw behind earlier ones: 1.25 s gives order -125 and 2.5 s gives
            // -250.
            _spriteRenderer.sortingOrder = -(int)(pressTime * 100);
            SetState("Idle");
        }

        public void UpdatePosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        public void SetBack()
        {
            foreach (var renderer in _3dParent.GetComponentsInChildren<SpriteRenderer>())
            {
                renderer.sortingLayerName = _3dBackLayer;
            }
        }

        public void SetFront()
        {
            foreach (var renderer in _3dParent.GetComponentsInChildren<SpriteRenderer>())
            {
                renderer.sortingLayerName = _3dFrontLayer;
            }
        }


        public void Remain(Vector3 position)
        {
            SetFront();
            _3dParent.SetActive(true);
            gameObject.name = "Remain";
            transform.localPosition = position;
            // Remain shrinks the object to 0.7; the pool's Rent resets scale to one on the next
            // rent.
            transform.localScale = Vector3.one * 0.7f;
            SetState("Remain");
        }

        public async UniTask CrashAsync(CancellationToken cancellationToken)
        {
            SetFront();
            SetState("Death");
            if (_deathRenderer != null)
            {
                var material = _deathRenderer.material;
                var color = _deathRenderer.color;
                // The first crash's alpha is kept, so a pooled note that crashes again fades from
                // it and not from the 0 its last crash left.
                var baseAlpha = _deathBaseAlpha ??= color.a;
                await MornTask.TransitionAsync(TimeSpan.FromSeconds(0.7f), rate =>
                {
                    // Over the transition alpha fades from its base value to 0 while blur rises
                    // from 0 to 100. At rate 0.5 with a start alpha of 1, that gives alpha 0.5 and
                    // blur 50.
                    color.a = Mathf.Lerp(baseAlpha, 0, rate);
                    _deathRenderer.color = color;
                    material.SetFloat(_blurIntensity, Mathf.Lerp(0, 100, rate));
                }, cancellationToken: cancellationToken);
            }
            else
            {
                // Without a death renderer the crash just waits one second, so callers still get a
                // delay before returning the object.
                await UniTask.Delay(TimeSpan.FromSeconds(1.0f), cancellationToken: cancellationToken);
            }
        }

        public async UniTask PassedMissAsync(CancellationToken cancellationToken)
        {
            SetFront();
            SetState("Passed");
            await UniTask.Delay(TimeSpan.FromSeconds(1.0f), cancellationToken: cancellationToken);
        }

        public async UniTask ValidInputAsync(CancellationToken cancellationToken)
        {
            SetFront();
            SetState("Valid");
            await UniTask.Delay(TimeSpan.FromSeconds(1.0f), cancellationToken: cancellationToken);
        }

        public void Sit()
        {
            SetFront();
            SetState("Sit");
        }
    }
}
