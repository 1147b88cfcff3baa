/*
 * Fills the affinity completion result screen once, in Start, from the character chosen this play
 * and the saved language. The selected CharacterType, cast to int, indexes the _completeSprite,
 * _panelPeaceInfo and _affinityMapHeaderSprite arrays, so their inspector order must follow the
 * enum order. The current level from CharacterAffinityController picks the completed panel piece
 * sprite and fills both level texts. Update is empty, so the screen is not refreshed after Start.
 */
using MornGlobal;
using MornLocalize;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class ResultAffinityCompleteChanger : MonoBehaviour
    {
        [Inject] OnePlaySaveHolder _saveHolder;
        [Inject] SaveManager _saveManager;
        [SerializeField] CharacterAffinityController _affinityController;
        
        [Header("親密度マップヘッダー")]
        [SerializeField] Image _affinityMapHeaderImage;
        [SerializeField] TextMeshProUGUI _affinityMapHeaderLevel;
        
        [Header("キャラクター")]
        [SerializeField] Image _characterImage;
        [SerializeField] TextMeshProUGUI _characterNameText;
        /// <summary>
        /// Localized character names; Daia's name also serves as the fallback for any other
        /// character value.
        /// </summary>
        [SerializeField] MornLocalizeString _charaDaia;
        [SerializeField] MornLocalizeString _charaHikaru;
        [SerializeField] MornLocalizeString _charaSeika;
        
        [Header("完成したパネルピースのテキスト画像")]
        [SerializeField] Image _panelPeaceInfoImage;
        /// <summary>
        /// Indexed by (int)SelectedCharacter; each entry holds one sprite per supported language.
        /// </summary>
        [SerializeField] PanelPeaceInfoSprite[] _panelPeaceInfo;
        
        [Header("親密度マップ")]
        [SerializeField] PanelPeaceInfoSprite[] _affinityMapHeaderSprite;
        
        [Header("パネルピースのナンバー")]
        [SerializeField] TextMeshProUGUI _panelPeaceNumberText;
        [SerializeField] Image _panelPeaceNumberBack;
        
        [Header("パネルピースの画像")]
        [SerializeField] Image _panelPeaceImage;
        /// <summary>
        /// Per-character sprite sets, indexed by (int)SelectedCharacter.
        /// </summary>
        [SerializeField] PanelPeaceCompleteSprite[] _completeSprite;
        
        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            // The portrait, name colour and number backing all come from the same _completeSprite
            // entry for the selected character.
            _characterImage.sprite = _completeSprite[(int)_saveHolder.SelectedCharacter]._characterNormal;
            switch (_saveHolder.SelectedCharacter)
            {
                case CharacterType.Daia:
                    _characterNameText.text = _charaDaia.Get(_saveManager.Current.Language);
                    break;
                
                case CharacterType.Hikaru:
                    _characterNameText.text = _charaHikaru.Get(_saveManager.Current.Language);
                    break;
                
                case CharacterType.Seika:
                    _characterNameText.text = _charaSeika.Get(_saveManager.Current.Language);
                    break;
                
                default:
                    _characterNameText.text = _charaDaia.Get(_saveManager.Current.Language);
                    break;
            }
            
            _characterNameText.color = _completeSprite[(int)_saveHolder.SelectedCharacter]._textColor;
            
            
            _panelPeaceNumberBack.sprite = _completeSprite[(int)_saveHolder.SelectedCharacter]._NumberBack;
            
            
            // 言語対応
            switch (_saveManager.Current.Language)
            {
                case "jp":
                    _panelPeaceInfoImage.sprite = _panelPeaceInfo[(int)_saveHolder.SelectedCharacter]._jp;
                    _affinityMapHeaderImage.sprite = _affinityMapHeaderSprite[(int)_saveHolder.SelectedCharacter]._jp;
                    break;

                case "en":
                    _panelPeaceInfoImage.sprite = _panelPeaceInfo[(int)_saveHolder.SelectedCharacter]._en;
                    _affinityMapHeaderImage.sprite = _affinityMapHeaderSprite[(int)_saveHolder.SelectedCharacter]._en;
                    break;

                case "zh-CN":
                    _panelPeaceInfoImage.sprite = _panelPeaceInfo[(int)_saveHolder.SelectedCharacter]._zh;
                    _affinityMapHeaderImage.sprite = _affinityMapHeaderSprite[(int)_saveHolder.SelectedCharacter]._zh;
                    break;

                case "zh-TW":
                    _panelPeaceInfoImage.sprite = _panelPeaceInfo[(int)_saveHolder.SelectedCharacter]._tw;
                    _affinityMapHeaderImage.sprite = _affinityMapHeaderSprite[(int)_saveHolder.SelectedCharacter]._tw;
                    break;

                case "ko":
                    _panelPeaceInfoImage.sprite = _panelPeaceInfo[(int)_saveHolder.SelectedCharacter]._kr;
                    _affinityMapHeaderImage.sprite = _affinityMapHeaderSprite[(int)_saveHolder.SelectedCharacter]._kr;
                    break;

                default:
                    _panelPeaceInfoImage.sprite = _panelPeaceInfo[(int)_saveHolder.SelectedCharacter]._jp;
                    _affinityMapHeaderImage.sprite = _affinityMapHeaderSprite[(int)_saveHolder.SelectedCharacter]._jp;
                    break;
            }
            // Makes the image take the chosen sprite's own pixel size, which can differ from one
            // language's sprite to another.
            _panelPeaceInfoImage.SetNativeSize();
            
            
            
            
            // The level is 1-based, so level 1 shows _panelPeace[0]. A level of 0, or one above
            // the array length, throws IndexOutOfRangeException. Only the sprite row differs
            // between branches, and the default branch uses Daia's row.
            int level;
            switch (_saveHolder.SelectedCharacter)
            {
                case CharacterType.Daia:
                    level = _affinityController.CurrentLevel;
                    _panelPeaceImage.sprite = _completeSprite[(int)CharacterType.Daia]._panelPeace[level - 1];
                    _affinityMapHeaderLevel.text = level.ToString();
                    _panelPeaceNumberText.text = level.ToString();
                    break;
                
                case CharacterType.Hikaru:
                    level = _affinityController.CurrentLevel;
                    _panelPeaceImage.sprite = _completeSprite[(int)CharacterType.Hikaru]._panelPeace[level - 1];
                    _affinityMapHeaderLevel.text = level.ToString();
                    _panelPeaceNumberText.text = level.ToString();
                    break;
                
                case CharacterType.Seika:
                    level = _affinityController.CurrentLevel;
                    _panelPeaceImage.sprite = _completeSprite[(int)CharacterType.Seika]._panelPeace[level - 1];
                    _affinityMapHeaderLevel.text = level.ToString();
                    _panelPeaceNumberText.text = level.ToString();
                    break;
                default:
                    level = _affinityController.CurrentLevel;
                    _panelPeaceImage.sprite = _completeSprite[(int)CharacterType.Daia]._panelPeace[level - 1];
                    _affinityMapHeaderLevel.text = level.ToString();
                    _panelPeaceNumberText.text = level.ToString();
                    break;
            }
        }

        // Update is called once per frame
        void Update()
        {
            
        }
        
        /// <summary>
        /// Serializable so Unity lets each entry's five language sprites be edited in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public class PanelPeaceInfoSprite
        {
            public Sprite _jp;
            public Sprite _en;
            public Sprite _zh;
            public Sprite _tw;
            public Sprite _kr;
        }
        
        /// <summary>
        /// One entry per character, and _panelPeace holds one sprite per affinity level in level
        /// order.
        /// </summary>
        [System.Serializable]
        public class PanelPeaceCompleteSprite
        {
            // 通常表示
            public Sprite _characterNormal;
            
            // エフェクト用
            public Sprite _characterComplete;
            
            
            public Sprite _header;
            
            public Sprite _NumberBack;
            
            public Color _textColor;
            
            /// <summary>
            /// Read at index level - 1, so it needs at least as many sprites as the highest level
            /// that will be shown.
            /// </summary>
            public Sprite[] _panelPeace;
        }
    }
}
