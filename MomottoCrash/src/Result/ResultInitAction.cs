/*
 * When the state begins, writes the latest played music's name into the result title text, in the
 * language from the current save.
 */
using Arbor;
using MornLocalize;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Result
{
    public class ResultInitAction : StateBehaviour
    {
        [SerializeField] private TextMeshProUGUI _musicName;

        [Inject] private OnePlaySaveHolder _saveHolder;
        [Inject] private SaveManager _saveManager;

        public override void OnStateBegin()
        {
            _musicName.text = _saveHolder.LatestMusic.GetMusicName(_saveManager.Current.Language);
        }
    }
}
