/*
 * Awaits the game logic's start sequence, bound to the component's destroy token, then follows the
 * next-state link.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class GameStartState : StateBehaviour
    {
        [Inject] private GameLogic _gameLogic;

        [SerializeField] private StateLink _nextState;
        public override async void OnStateBegin()
        {
            await _gameLogic.StartAsync(destroyCancellationToken);
            
            Transition(_nextState);
        }
    }
}
