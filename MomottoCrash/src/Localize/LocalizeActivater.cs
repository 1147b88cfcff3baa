/*
 * Activates only the object that matches the current save language and deactivates the others.
 * This runs once in Awake and again on each OnLocalizeChanged notification. Unassigned slots are
 * skipped. A language code other than the five listed leaves all of them inactive.
 */
using System;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Localize
{
    public class LocalizeActivater : MonoBehaviour
    {
        [SerializeField]
        private GameObject _jp;

        [SerializeField]
        private GameObject _en;

        [SerializeField]
        private GameObject _cn;

        [SerializeField]
        private GameObject _tw;

        [SerializeField]
        private GameObject _ko;

        [Inject]
        private SaveManager _saveManager;

        private void Awake()
        {
            // AddTo(this) ties the subscription to this component's lifetime, so it is disposed
            // when the object is destroyed.
            _saveManager.OnLocalizeChanged.Subscribe(_ => UpdateText()).AddTo(this);
            UpdateText();
        }

        private void UpdateText()
        {
            var localize = _saveManager.Current.Language;
            if (_jp != null)
            {
                _jp.SetActive(localize == "jp");
            }

            if (_en != null)
            {
                _en.SetActive(localize == "en");
            }

            if (_cn != null)
            {
                _cn.SetActive(localize == "zh-CN");
            }

            if (_tw != null)
            {
                _tw.SetActive(localize == "zh-TW");
            }

            if (_ko != null)
            {
                _ko.SetActive(localize == "ko");
            }
        }
    }
}
