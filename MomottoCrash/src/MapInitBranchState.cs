/*
 * Arbor entry state for the Map scene, choosing one of three paths. If the opening flag is not yet
 * registered, it queues the opening cutscene and goes to the cutscene state. Otherwise it unlocks
 * the achievement of every cleared map step. Then it either plays a pending clear cutscene, whose
 * callback loads the next scene, or goes to the idle state.
 */
using Arbor;
using MomottoCrash.Map;
using MomottoCrash.CutScene;
using MornGlobal;
using MornScene;
using MornSave;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;

namespace MomottoCrash
{
    // Mapシーンの初期化ステートで分岐処理を行う
    public class MapInitBranchState : StateBehaviour
    {
        [SerializeField] private MornSaveFlag _op; // フラグ
        [SerializeField] private CutSceneInfo _opCutScene; // フラグが登録されていないときに流すカットシーン
        [SerializeField] private MornSceneType _logoType; // 移動先の画面のタイプ
        [SerializeField] private MornSceneType _sceneType; // 現在の画面のタイプ
        [SerializeField] private StateLink _cutSceneState; // カットシーン流す用のステート番号
        [SerializeField] private StateLink _noneState; // なにもしない用のステート番号

        [Inject] private readonly CutSceneService _service;
        [Inject] private readonly MapLifetimeScope.MapService _mapService;
        [Inject] private readonly SaveManager _saveManager;
        [Inject] private readonly OnePlaySaveHolder _saveHolder;


        public override void OnStateBegin()
        {
            if (!_saveManager.Current.IsRegistered(_op))
            {
                // No callback here, so whatever follows the opening cutscene is left to the
                // cutscene state.
                _service.SetCutSceneInfo(_opCutScene, null);
                Transition(_cutSceneState);
                return;
            }

            // Runs on each entry once the opening has been seen, so achievements for every cleared
            // step are unlocked again each time.
            foreach (var step in _mapService.AllSteps)
            {
                if (step.IsCleared())
                {
                    step.UnlockAchievement();
                }
            }

            if (_saveHolder.MapClearFlag&&_saveHolder.ClearCutSceneInfo!=null)
            {
                var info = _saveHolder.ClearCutSceneInfo;
                // Read now, before the holder's reference is cleared, so the callback doesn't
                // depend on the holder.
                var isEnd = info.IsLastMovie;
                _service.SetCutSceneInfo(info, () =>
                {
                    if (isEnd)
                    {
                        // After the last movie, the game mode is reset and the logo-type scene
                        // loads. Otherwise the current map scene type loads again.
                        _saveHolder.CurrentGameMode = GameMode.None;
                        SceneManager.LoadScene(MornSceneGlobal.I.ToScene(_logoType));
                    }
                    else
                    {
                        SceneManager.LoadScene(MornSceneGlobal.I.ToScene(_sceneType));
                    }
                });
                // Cleared before the transition so re-entering the map doesn't find the same
                // cutscene. MapClearFlag itself is left set.
                _saveHolder.ClearCutSceneInfo = null;
                Transition(_cutSceneState);
                return;
            }
            
            Transition(_noneState);
        }
    }
}
