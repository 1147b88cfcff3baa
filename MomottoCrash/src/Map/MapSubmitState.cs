/*
 * Starts play of the focused character's step. In destroy mode, it first walks every character to
 * the end of its step list. It then records the chosen music, character and step in the one-play
 * holder, plays confirm sounds, and registers the step's cut scene with a callback that loads the
 * menu scene. Finally it transitions. Everything after the walk reads the current character again,
 * so the values come from the steps reached by walking.
 */
using System;
using System.Collections.Generic;
using Arbor;
using Cysharp.Threading.Tasks;
using MomottoCrash.CutScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapSubmitState : StateBehaviour
    {
        [SerializeField]
        private StateLink _nextState;

        [Inject]
        private OnePlaySaveHolder _onePlaySaveHolder;

        [Inject]
        private CommonSeSource _seSource;

        [Inject]
        private MapLifetimeScope.MapService _service;

        [Inject]
        private CutSceneService _cutSceneService;

        public override async void OnStateBegin()
        {
            if (_service.CurrentChara.Value.CurrentStep.MusicMemo.isDestroyMode)
            {
                // The three walks run in parallel, and WhenAll resumes after the slowest one
                // finishes.
                var daiaTask = AssembleAsync(_service.Daia, _service.DaiaSteps);
                var hikaruTask = AssembleAsync(_service.Hikaru, _service.HikaruSteps);
                var seikaTask = AssembleAsync(_service.Seika, _service.SeikaSteps);
                await UniTask.WhenAll(daiaTask, hikaruTask, seikaTask);
            }

            var chara = _service.CurrentChara.Value;
            chara.Submit = true;
            _onePlaySaveHolder.SetMusic(chara.CurrentStep.MusicMemo);
            _onePlaySaveHolder.SelectedCharacter = chara.CharaType;
            _onePlaySaveHolder.CurrentMapStep = chara.CurrentStep.StepType;
            _onePlaySaveHolder.CurrentMapIndex = chara.CurrentStep.Index;
            // Reset to false for this new play. ClearCutSceneInfo takes the step's ending cut
            // scene.
            _onePlaySaveHolder.MapClearFlag = false;
            _onePlaySaveHolder.ClearCutSceneInfo = chara.CurrentStep.CutSceneEndInfo;

            _seSource.Play(_service.Submit);
            switch (chara.CurrentStep.StepType)
            {
                case MapStepType.Seika:
                    _seSource.Play(_service.SeikaStart);
                    break;
                case MapStepType.Hikaru:
                    _seSource.Play(_service.HikaruStart);
                    break;
                case MapStepType.Daia:
                    _seSource.Play(_service.DaiaStart);
                    break;
                // Steps of type Other play all three characters' start sounds. Any type not listed
                // plays only the submit sound.
                case MapStepType.Other:
                    _seSource.Play(_service.SeikaStart);
                    _seSource.Play(_service.HikaruStart);
                    _seSource.Play(_service.DaiaStart);
                    break;
            }

            // The callback is handed to the service together with the cut scene, so the menu scene
            // loads only when the service invokes it.
            _cutSceneService.SetCutSceneInfo(chara.CurrentStep.CutSceneInfo, () =>
            {
                SceneManager.LoadScene(MornGlobal.MornGlobalBase<MornScene.MornSceneGlobal>.I.ToScene(_service.MenuScene));
            });

            Transition(_nextState);
        }

        /// <summary>
        /// Moves the character one step at a time through every entry after its current step,
        /// playing a sound and waiting MoveTime after each. Example: with steps [a, b, c, d] and
        /// the current step b, it moves to c, waits, then moves to d and waits. If the current step
        /// is not in the list, nothing moves.
        /// </summary>
        private async UniTask AssembleAsync(MapCharaMono chara, List<MapStepMono> steps)
        {
            var found = false;
            for (var i = 0; i < steps.Count; i++)
            {
                var step = steps[i];
                if (step == chara.CurrentStep)
                {
                    found = true;
                }
                else if (found)
                {
                    _seSource.Play(_service.CharaMove);
                    chara.SetStep(step.Index);
                    await UniTask.Delay(TimeSpan.FromSeconds(_service.MoveTime));
                }
            }
        }
    }
}
