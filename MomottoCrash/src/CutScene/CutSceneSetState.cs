/*
 * Arbor state that passes its serialized CutSceneInfo to the shared CutSceneService on entry. When
 * _loadScene is set, it also gives an end callback that loads the scene mapped from _sceneType.
 */
using Arbor;
using MornEditor;
using MornGlobal;
using MornScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;

namespace MomottoCrash.CutScene
{
    public sealed class CutSceneSetState : StateBehaviour
    {
        [Inject] private CutSceneService _service;
        [SerializeField] private CutSceneInfo _cutSceneInfo;
        [SerializeField] private bool _loadScene;
        /// <summary>
        /// This field is shown in the inspector only while _loadScene is checked.
        /// </summary>
        [SerializeField, ShowIf(nameof(_loadScene))] private MornSceneType _sceneType;

        public override void OnStateBegin()
        {
            if (_loadScene)
            {
                // The scene name is resolved when the callback runs, not when the state begins.
                _service.SetCutSceneInfo(_cutSceneInfo, () => { SceneManager.LoadScene(MornGlobalBase<MornSceneGlobal>.I.ToScene(_sceneType)); });
            }
            else
            { 
                // Passing no callback clears any callback left over from an earlier call.
                _service.SetCutSceneInfo(_cutSceneInfo);
            }
        }
    }
}
