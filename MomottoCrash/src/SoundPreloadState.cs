/*
 * Arbor state that, on entry, starts loading every listed clip through MornBeatUtil at once, waits
 * for all of them and then moves to the next state.
 */
using System.Collections.Generic;
using Arbor;
using Cysharp.Threading.Tasks;
using MornBeat;
using UnityEngine;

namespace MomottoCrash
{
    public class SoundPreloadState : StateBehaviour
    {
        [SerializeField] private AudioClip[] _audioClips;
        [SerializeField] private StateLink _nextState;

        public override void OnStateBegin()
        {
            // Forget lets the loading run without blocking the state callback; if a load throws,
            // the transition is never reached.
            OnStateBeginAwait().Forget();
        }

        private async UniTaskVoid OnStateBeginAwait()
        {
            var uniTasks = new List<UniTask>();
            foreach (var clip in _audioClips)
            {
                uniTasks.Add(MornBeatUtil.LoadAsync(clip));
            }

            await UniTask.WhenAll(uniTasks);
            Transition(_nextState);
        }
    }
}
