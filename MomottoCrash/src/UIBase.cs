/*
 * Base for UI panels that show and hide through the Animator triggers In and Out, switching
 * CanvasGroup interactivity and waiting a fixed second for each. Each call cancels the previous
 * call's wait, so a new In or Out ends a pending one by cancellation.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MomottoCrash
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class UIBase : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        
        private static readonly int _in = Animator.StringToHash("In");
        private static readonly int _out = Animator.StringToHash("Out");

        [SerializeField]
        protected Animator Animator;

        private CancellationTokenSource _cts;

        public virtual async UniTask InAsync(CancellationToken ct)
        {
            // The old source is cancelled before it is disposed; the new linked source also
            // cancels when the caller's token does.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            _canvasGroup.interactable = true;

            Animator.SetTrigger(_in);

            // The wait is a fixed second, not tied to the animation's length.
            await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: _cts.Token);
        }

        public async UniTask OutAsync(CancellationToken ct)
        {
            // Interactivity is turned off first, so input stops as soon as hiding starts.
            _canvasGroup.interactable = false;
            
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = CancellationTokenSource.CreateLinkedTokenSource(ct);

            Animator.SetTrigger(_out);
            
            await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: _cts.Token);
        }
    }
}
