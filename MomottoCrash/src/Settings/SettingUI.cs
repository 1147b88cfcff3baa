/*
 * Exposes the back button's clicks as an observable stream; each read of the property wraps the
 * button again.
 */
using System;
using MornGlobal;
using MornInput;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash.Settings
{
    public sealed class SettingUI : MonoBehaviour
    {
        [SerializeField] private Button backButton;
        
        public IObservable<Unit> OnBackButtonClickAsObservable => backButton.OnClickAsObservable();
    }
}
