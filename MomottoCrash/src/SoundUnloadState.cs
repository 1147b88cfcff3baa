/*
 * Arbor state that, on entry, unloads every configured audio clip through MornBeatUtil
 * concurrently and moves to the linked next state once all unloads are done.
 */
using System.Collections.Generic;
using Arbor;
using Cysharp.Threading.Tasks;
using MornBeat;
using UnityEngine;

namespace MomottoCrash
{
    public class SoundUnloadState : StateBehaviour
    {
        [SerializeField] private AudioClip[] _audioClips;
        [SerializeField] private StateLink _nextState;

        public override void OnStateBegin()
        {
            // OnStateBegin returns at once; the transition happens later, when the awaited unloads
            // finish.
            OnStateBeginAwait().Forget();
        }

        /// <summary>
        /// Unloads all clips at once and moves on only when every one has finished.
        /// </summary>
        private async UniTaskVoid OnStateBeginAwait()
        {
            var uniTasks = new List<UniTask>();
            foreach (var clip in _audioClips)
            {
                uniTasks.Add(MornBeatUtil.UnloadAsync(clip));
            }

            // With an empty clip array there is nothing to wait for, so the transition follows
            // immediately.
            await UniTask.WhenAll(uniTasks);
            Transition(_nextState);
        }
    }
}
