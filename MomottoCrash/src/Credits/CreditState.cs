/*
 * Arbor state for the credits screen that follows closeLink when the back button is clicked. The
 * subscription is bound to CancellationTokenOnEnd.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Credits
{
    public class CreditState : StateBehaviour
    {
        [Inject] private CreditUI creditUI;
        [SerializeField] private StateLink closeLink;

        public override void OnStateBegin()
        {
            creditUI.OnBackButtonClickAsObservable
                     .Subscribe(_ => Transition(closeLink))
                     .AddTo(CancellationTokenOnEnd);
        }
    }
}
