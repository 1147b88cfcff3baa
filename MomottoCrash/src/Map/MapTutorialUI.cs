/*
 * Fills a tutorial panel for the current map character. It activates the portrait object matching
 * MapService.CurrentChara and sets the text from the localized string for the save's language.
 * SetUpQuestion uses the character's first tutorial string and SetUpAnswer the second.
 */
using MornLocalize;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public sealed class MapTutorialUI : MonoBehaviour
    {
        [SerializeField] private GameObject _daia;
        [SerializeField] private GameObject _seika;
        [SerializeField] private GameObject _hikaru;

        [SerializeField] private TMP_Text _text;


        [Inject] private MapLifetimeScope.MapService _service;
        [Inject] private SaveManager _saveManager;

        public void SetUpQuestion()
        {
            _daia.SetActive(_service.CurrentChara.Value.CharaType == CharacterType.Daia);
            _seika.SetActive(_service.CurrentChara.Value.CharaType == CharacterType.Seika);
            _hikaru.SetActive(_service.CurrentChara.Value.CharaType == CharacterType.Hikaru);
            var language = _saveManager.Current.Language;
            // An unlisted character falls back to the Daia text while all three portraits stay
            // hidden.
            var localizeString = _service.CurrentChara.Value.CharaType switch
            {
                CharacterType.Daia => _service.TutorialDaia1,
                CharacterType.Hikaru => _service.TutorialHikaru1,
                CharacterType.Seika => _service.TutorialSeika1,
                _ => _service.TutorialDaia1,
            };
            // The language code comes from the save, the same value MapStepMono uses to pick
            // stage-name sprites.
            _text.text = localizeString.Get(language);
        }
        public void SetUpAnswer()
        {
            _daia.SetActive(_service.CurrentChara.Value.CharaType == CharacterType.Daia);
            _seika.SetActive(_service.CurrentChara.Value.CharaType == CharacterType.Seika);
            _hikaru.SetActive(_service.CurrentChara.Value.CharaType == CharacterType.Hikaru);
            var language = _saveManager.Current.Language;
            // Same structure as SetUpQuestion, selecting the second string of each pair.
            var localizeString = _service.CurrentChara.Value.CharaType switch
            {
                CharacterType.Daia => _service.TutorialDaia2,
                CharacterType.Hikaru => _service.TutorialHikaru2,
                CharacterType.Seika => _service.TutorialSeika2,
                _ => _service.TutorialDaia2,
            };
            _text.text = localizeString.Get(language);
        }
    }
}
