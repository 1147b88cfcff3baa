/*
 * On entering its state, waits until the screen fade has fully covered the screen and only then
 * follows the menu link, so the next state starts behind a filled screen.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using MornScreenFade;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class MenuEndState : StateBehaviour
    {
        [Inject] private IMornScreenFade _screenFade;
        
        [SerializeField] private StateLink _menuStateLink;

        public override async void OnStateBegin()
        {
            await _screenFade.FadeFillAsync(CancellationTokenOnEnd);
            Transition(_menuStateLink);
        }
    }
}
