/*
 * On entering its state, starts clearing the screen fade without waiting for it, yields one Update
 * and then follows the menu link, so the menu state runs while the fade-in is still playing.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using MornScreenFade;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class MenuStartState : StateBehaviour
    {
        [Inject] private IMornScreenFade _screenFade;
        
        [SerializeField] private StateLink _menuStateLink;

        public override async void OnStateBegin()
        {
            _screenFade.FadeClearAsync(CancellationTokenOnEnd).Forget();
            await UniTask.Yield(PlayerLoopTiming.Update, CancellationTokenOnEnd); // FadeClear処理を開始した直後に処理されないよう待つ
            Transition(_menuStateLink);
        }
    }
}
