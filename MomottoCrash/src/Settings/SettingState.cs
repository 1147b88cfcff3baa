/*
 * While this state is active, a click on the settings back button transitions along closeLink.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using MornGlobal;
using MornInput;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash.Settings
{
    public class SettingState : StateBehaviour
    {
        [Inject] private SettingUI settingUI;
        [SerializeField] private StateLink closeLink;

        public override void OnStateBegin()
        {
            // The subscription is tied to CancellationTokenOnEnd, so it is disposed when the state
            // ends and re-entering the state does not stack handlers.
            settingUI.OnBackButtonClickAsObservable.Subscribe(_ =>
            {
                Transition(closeLink);
            }).AddTo(CancellationTokenOnEnd);
        }
    }
}
