/*
 * Rebuilds every map step's look from the save when the map opens, then plays reveal animations
 * before handing control back. One pass sorts the steps into groups. Cleared steps whose clear
 * flag is registered snap to cleared. Newly cleared steps either queue for a clear animation or
 * apply their flag and snap. Executable steps snap open, or lock and queue for an open animation
 * if their open flag is not yet registered. All other steps lock. The focus camera then visits
 * each queued step in turn. Afterwards the step markers are reset, the save is written, the normal
 * camera returns to the last focused character and the characters reappear.
 */
using System;
using System.Collections.Generic;
using Arbor;
using Cysharp.Threading.Tasks;
using Unity.Cinemachine;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapClearState : StateBehaviour
    {
        [Inject]
        private MapLifetimeScope.MapService _service;

        [Inject]
        private SaveManager _saveManager;

        [SerializeField]
        private CinemachineCamera _normalCamera;

        [SerializeField]
        private CinemachineCamera _focusCamera;

        [SerializeField]
        private StateLink _nextState;

        public override async void OnStateBegin()
        {
            // The three characters stay hidden during the reveal and are shown again just before
            // the transition.
            _service.Daia.gameObject.SetActive(false);
            _service.Hikaru.gameObject.SetActive(false);
            _service.Seika.gameObject.SetActive(false);

            var save = _saveManager.Current;
            var clearStepList = new List<MapStepMono>();
            var openStepList = new List<MapStepMono>();

            foreach (var step in _service.AllSteps)
            {
                step.WaitStep();
                if (step.IsCleared())
                {
                    // Clear flag already registered: the step is shown as cleared with no
                    // animation.
                    if (step.IsClearFlagRegistered())
                    {
                        step.ClearImmediate();
                    }
                    else
                    {
                        // A newly cleared step that needs an animation starts in the open look and
                        // is animated to cleared below. Any other newly cleared step applies its
                        // clear flag now and snaps to cleared.
                        if (step.NeedClearAnim)
                        {
                            step.OpenImmediate();
                            clearStepList.Add(step);
                        }
                        else
                        {
                            step.ClearFlagApply();
                            step.ClearImmediate();
                        }
                    }
                }
                else if (step.CanExecute())
                {
                    // Open flag registered: the step snaps open. Otherwise it is locked now and
                    // animated open in the second queue.
                    if (save.IsRegistered(step.OpenFlag))
                    {
                        step.OpenImmediate();
                    }
                    else
                    {
                        step.LockImmediate();
                        openStepList.Add(step);
                    }
                }
                else
                {
                    step.LockImmediate();
                }
            }

            // Shared by both queues and the final camera step. Only the first target snaps the
            // camera with ForceCameraPosition followed by a one-frame yield. Later targets instead
            // wait 0.8 s after Follow is switched.
            var isFirstFollow = true;
            foreach (var step in clearStepList)
            {
                if (!step.IsClearFlagRegistered())
                {
                    _normalCamera.enabled = false;
                    _focusCamera.enabled = true;
                    _focusCamera.Follow = step.transform;
                    if (isFirstFollow)
                    {
                        _focusCamera.ForceCameraPosition(step.transform.position, step.transform.rotation);
                        isFirstFollow = false;
                        await UniTask.Yield(destroyCancellationToken);
                    }
                    else
                    {
                        await UniTask.Delay(TimeSpan.FromSeconds(0.8f), cancellationToken: destroyCancellationToken);
                    }
                    // Clear animations get an extra 0.5 s wait bound to CancellationTokenOnEnd,
                    // while the other waits use destroyCancellationToken. Example: with two queued
                    // clear steps, the first waits one frame plus 0.5 s and the second waits 0.8 s
                    // plus 0.5 s before its animation.
                    await UniTask.Delay(TimeSpan.FromSeconds(0.5f), cancellationToken: CancellationTokenOnEnd);
                    await step.ToClearAsync(_focusCamera);
                }
            }

            foreach (var step in openStepList)
            {
                if (!step.IsOpenFlagRegistered())
                {
                    _normalCamera.enabled = false;
                    _focusCamera.enabled = true;
                    _focusCamera.Follow = step.transform;
                    if (isFirstFollow)
                    {
                        _focusCamera.ForceCameraPosition(step.transform.position, step.transform.rotation);
                        isFirstFollow = false;
                        await UniTask.Yield(destroyCancellationToken);
                    }
                    else
                    {
                        await UniTask.Delay(TimeSpan.FromSeconds(0.8f), cancellationToken: destroyCancellationToken);
                    }
                    // Open animations pause for 1 s after they finish, rather than before.
                    await step.ToOpenAsync();
                    await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: destroyCancellationToken);
                }
            }

            // Calls ShowStep(false, …) on every executable step in each character's list.
            // MapCharaState later calls ShowStep(true, …) for the focused step.
            foreach (var step in _service.DaiaSteps)
            {
                if (step.CanExecute())
                {
                    step.ShowStep(false, CharacterType.Daia);
                }
            }

            foreach (var step in _service.HikaruSteps)
            {
                if (step.CanExecute())
                {
                    step.ShowStep(false, CharacterType.Hikaru);
                }
            }

            foreach (var step in _service.SeikaSteps)
            {
                if (step.CanExecute())
                {
                    step.ShowStep(false, CharacterType.Seika);
                }
            }

            // Saved once, after every step has been processed and animated.
            _saveManager.Save();

            // A LastFocusChara outside the three handled characters throws, and then the state
            // never transitions.
            var chara = save.MapData.LastFocusChara switch
            {
                CharacterType.Seika => _service.Seika,
                CharacterType.Hikaru => _service.Hikaru,
                CharacterType.Daia => _service.Daia,
                _ => throw new ArgumentOutOfRangeException()
            };

            _normalCamera.Follow = chara.transform;
            _normalCamera.enabled = true;
            _focusCamera.enabled = false;
            // Only when no step was animated does the normal camera snap straight onto the
            // character. Otherwise it is enabled without forcing its position.
            if (isFirstFollow)
            {
                _normalCamera.ForceCameraPosition(chara.transform.position, chara.transform.rotation);
                isFirstFollow = false;
                await UniTask.Yield(destroyCancellationToken);
            }

            _service.Daia.gameObject.SetActive(true);
            _service.Hikaru.gameObject.SetActive(true);
            _service.Seika.gameObject.SetActive(true);

            Transition(_nextState);
        }
    }
}
