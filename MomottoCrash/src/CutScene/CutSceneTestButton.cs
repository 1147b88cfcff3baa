/*
 * Test helper that, on a button press, stores its CutSceneInfo in the injected CutSceneService
 * with a callback that loads the "012_CutSceneTest" scene when the cut scene ends.
 */
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

namespace MomottoCrash.CutScene
{
    public sealed class CutSceneTestButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private CutSceneInfo _cutSceneInfo;

        [Inject] private CutSceneService _cutSceneService;

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, which fills
        /// _button from the same GameObject.
        /// </summary>
        private void Reset()
        {
            _button = GetComponent<Button>();
        }

        private void Awake()
        {
            // Reacts on pointer down rather than on click. AddTo(this) ends the subscription when
            // this object is destroyed.
            _button.OnPointerDownAsObservable().Subscribe(_ =>
            {
                _cutSceneService.SetCutSceneInfo(_cutSceneInfo, () => { SceneManager.LoadScene("012_CutSceneTest"); });
            }).AddTo(this);
        }
    }
}
