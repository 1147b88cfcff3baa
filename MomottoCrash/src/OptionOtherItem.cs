/*
 * A row in the Other list that shows a localized label and turns a submit into an action code.
 * Update rewrites the label each frame from the saved language. OnAction returns a code that the
 * owning state maps to a transition: 0 license, 1 credits, 2 delete all, 3 delete story. For
 * guidelines it opens a web page itself and returns -1.
 */
using MornLocalize;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VContainer;

namespace MomottoCrash
{
    public class OptionOtherItem : MonoBehaviour
    {
        public enum optionOtherCategory
        {
            license = 0,
            credits = 1,
            guidelines = 2,
            deleteDataAll = 3,
            deleteDataStory = 4
        }

        [SerializeField] private MornLocalizeString _keyItem;

        [SerializeField] private OptionSelectConfig _config;

        [SerializeField] private TextMeshProUGUI _textItem;

        [SerializeField] private optionOtherCategory _category;

        [Inject] private OptionDatabase _database;
        [Inject] private SaveManager _saveManager;

        public void Start()
        {
        }

        public void Update()
        {
            // Runs every frame instead of once, so a language change made elsewhere updates this
            // label without extra calls.
            _textItem.text = _keyItem.Get(_saveManager.Current.Language);
        }

        public void OnSelect()
        {
            _textItem.color = _config._selectedColor;
        }

        public void OnDeselect()
        {
            _textItem.color = _config._deselectedColor;
        }

        public int OnAction()
        {
            switch (_category)
            {
                case optionOtherCategory.license:
                    return 0;

                case optionOtherCategory.credits:
                    return 1;

                case optionOtherCategory.guidelines:
                    // Chooses the page by the saved language code; any code other than jp, zh-CN,
                    // zh-TW or ko gets the English page.
                    switch (_saveManager.Current.Language)
                    {
                        case "jp":
                            Application.OpenURL("https://publisher.example/games/momocrash/guideline/");
                            break;

                        case "zh-CN":
                            Application.OpenURL("https://publisher.example/games/momocrash/guideline/zh-hans/");
                            break;

                        case "zh-TW":
                            Application.OpenURL("https://publisher.example/games/momocrash/guideline/zh-hant/");
                            break;

                        case "ko":
                            Application.OpenURL("https://publisher.example/games/momocrash/guideline/ko/");
                            break;

                        default:
                            Application.OpenURL("https://publisher.example/games/momocrash/guideline/en/");
                            break;
                    }

                    // -1 tells the caller there is no state to enter, since the page was already
                    // opened here.
                    return -1;

                case optionOtherCategory.deleteDataAll:
                    return 2;

                case optionOtherCategory.deleteDataStory:
                    return 3;


                default:
                    return -1;
            }
        }
    }
}
