/*
 * Skins the main affinity map result screen in Start for the character selected this play. The
 * background, character, start, goal, every flag, every cell and the piece-get image all come from
 * one PanelPeaceMainSprite entry chosen by (int)SelectedCharacter. The banner then comes from
 * _bannerSprite for the same character and the saved language.
 */
using MornGlobal;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class ResultAffinityMainChanger : MonoBehaviour
    {
        [Inject] OnePlaySaveHolder _saveHolder;
        [Inject] SaveManager _saveManager;
        [SerializeField] Image _bg;
        [SerializeField] Image _character;
        [SerializeField] Image _start;
        [SerializeField] Image _goal;
        /// <summary>
        /// Every image in _flag and in _cell gets the same shared sprite; either array may have any
        /// length, including zero.
        /// </summary>
        [SerializeField] Image[] _flag; 
        [SerializeField] Image[] _cell; 
        [SerializeField] Image _peaceGet;
        [SerializeField] Image _banner;
        [SerializeField] PanelPeaceInfoSprite[] _bannerSprite;
        
        [SerializeField] PanelPeaceMainSprite[] _spriteSets;
        
        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            _bg.sprite = _spriteSets[(int)_saveHolder.SelectedCharacter]._bg;
            _character.sprite = _spriteSets[(int)_saveHolder.SelectedCharacter]._character;
            // Only the character image is resized to its sprite's native size, while the other
            // images keep their layout sizes.
            _character.SetNativeSize();
            _start.sprite = _spriteSets[(int)_saveHolder.SelectedCharacter]._start;
            _goal.sprite = _spriteSets[(int)_saveHolder.SelectedCharacter]._goal;
            for (int i = 0; i < _flag.Length; i++)
            {
                _flag[i].sprite = _spriteSets[(int)_saveHolder.SelectedCharacter]._flag;
            }
            for (int i = 0; i < _cell.Length; i++)
            {
                _cell[i].sprite = _spriteSets[(int)_saveHolder.SelectedCharacter]._cell;
            }
            _peaceGet.sprite = _spriteSets[(int)_saveHolder.SelectedCharacter]._peaceGet;

            
            // "zh-CN" uses _zh, "zh-TW" uses _tw and "ko" uses _kr. Any unknown code falls back to
            // the Japanese banner.
            switch (_saveManager.Current.Language)
            {
                case "jp":
                    _banner.sprite = _bannerSprite[(int)_saveHolder.SelectedCharacter]._jp;
                    break;

                case "en":
                    _banner.sprite = _bannerSprite[(int)_saveHolder.SelectedCharacter]._en;
                    break;

                case "zh-CN":
                    _banner.sprite = _bannerSprite[(int)_saveHolder.SelectedCharacter]._zh;
                    break;

                case "zh-TW":
                    _banner.sprite = _bannerSprite[(int)_saveHolder.SelectedCharacter]._tw;
                    break;

                case "ko":
                    _banner.sprite = _bannerSprite[(int)_saveHolder.SelectedCharacter]._kr;
                    break;

                default:
                    _banner.sprite = _bannerSprite[(int)_saveHolder.SelectedCharacter]._jp;
                    break;
            }
        }

        
        /// <summary>
        /// Per-language banner sprites for one character; this type is distinct from the like-named
        /// type in ResultAffinityCompleteChanger.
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
        /// The entries in _spriteSets must follow CharacterType's int values, since each
        /// character's set is read by that index.
        /// </summary>
        [System.Serializable]
        public class PanelPeaceMainSprite
        {
            // 背景
            public Sprite _bg;
            
            // キャラクター
            public Sprite _character;
            
            // スタート
            public Sprite _start;
            
            // ゴール
            public Sprite _goal;
            
            // 旗
            public Sprite _flag;
            
            // マス目
            public Sprite _cell;
            
            // Peace Get
            public Sprite _peaceGet;
        }
    }
}
