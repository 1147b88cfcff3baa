/*
 * Exposes the credits screen's back button clicks as a UniRx observable for CreditState to
 * subscribe to.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash.Credits
{
    /// <summary>
    /// クレジット画面のUIです
    /// </summary>
    public sealed class CreditUI : MonoBehaviour
    {
        [SerializeField]
        private Button backButton;

        public System.IObservable<Unit> OnBackButtonClickAsObservable => backButton.OnClickAsObservable();
    }
}
