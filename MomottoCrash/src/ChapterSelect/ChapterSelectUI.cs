/*
 * Exposes the chapter select screen's play and close button clicks as UniRx observables and keeps
 * the Button references private to this view.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash.ChapterSelect
{
    /// <summary>
    /// チャプター選択画面のUIです
    /// </summary>
    public sealed class ChapterSelectUI : MonoBehaviour
    {
        [SerializeField]
        private Button playButton;
        [SerializeField]
        private Button closeButton;

        /// <summary>
        /// Each read calls OnClickAsObservable again, which gives a new observable over the same
        /// button.
        /// </summary>
        public System.IObservable<Unit> OnPlayButtonClickAsObservable => playButton.OnClickAsObservable();
        public System.IObservable<Unit> OnCloseButtonClickAsObservable => closeButton.OnClickAsObservable();
    }
}
