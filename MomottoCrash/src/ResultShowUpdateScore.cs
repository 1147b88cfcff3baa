using DG.Tweening;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class ResultShowUpdateScore : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _updateText;
        [SerializeField] GameObject _new;

        [Inject] private OnePlaySaveHolder _saveHolder;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            // The NEW mark shows only for a positive gain, with text such as "↑ 1200". Zero or
            // less keeps the mark hidden and leaves the text unchanged.
            _new.SetActive(false);

            if (_saveHolder.UpdateRecordScore > 0)
            {
                _new.SetActive(true);
                _updateText.text = "↑ " + _saveHolder.UpdateRecordScore.ToString();
            }
        }
    }
}
