/*
 * Fills the song result panel once, in Start, from OnePlaySaveHolder. It sets the gauge value and
 * the clear or failed image, a full combo or perfect badge, the jacket, the localized title, the
 * level text, the difficulty image, the rank sprites, and the per-character background and comment
 * bubble. The bubble starts scaled to zero. ShowCharacterComment and HideCharacterComment pop it
 * in and out with short DOTween scale tweens, and ResultAffinityStateExit calls the hide method.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class ResultInfoSettingController : MonoBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;
        [Inject] SaveManager _saveManager;

        [Header("ゲージ結果画像")]
        [SerializeField] Slider _gauge;

        [SerializeField] Image _gaugeResultImage;
        [SerializeField] Sprite _clearSprite;
        [SerializeField] Sprite _failedSprite;

        [Header("フルコンボ、パーフェクト画像")]
        [SerializeField] Image _fullComboImage;

        [SerializeField] Sprite _fullComboSprite;
        [SerializeField] Sprite _perfectSprite;

        [Header("楽曲情報")]
        [SerializeField] Image _jacketImage;

        [SerializeField] TextMeshProUGUI _musicTitleText;
        [SerializeField] TextMeshProUGUI _musicLevelText;

        [Header("楽曲難易度画像")]
        [SerializeField] Image _musicLevelImage;
        [SerializeField] Sprite[] _musicLevelSprites;

        [Header("楽曲ランク")]
        [SerializeField] Image _musicRankBackImage;
        [SerializeField] Image _musicRankFrontImage;
        
        [Header("楽曲ランク画像")]
        [SerializeField] Sprite[] _musicRankBackSprites;
        [SerializeField] Sprite[] _musicRankFrontSprites;
        
        [Header("キャラのセリフ")]
        [SerializeField] TextMeshProUGUI _characterCommentText;
        [SerializeField] Image _characterCommentImage;
        [SerializeField] Transform _characterCommentTransform;
        


        [SerializeField] Sprite[] _clearCommentSprites;


        [Header("背景画像")]
        [SerializeField] SpriteRenderer _backLeftGroundImage;
        [SerializeField] Sprite[] _backLeftGroundSprites;



        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {

            // The badge is hidden first, so it stays off for Failed and for any clear type other
            // than Perfect and FullCombo.
            _fullComboImage.gameObject.SetActive(false);
            _gauge.value = _saveHolder.LatestGaugePercent;


            if (_saveHolder.LatestMusicClearType == MusicClearType.Failed)
            {
                _gaugeResultImage.sprite = _failedSprite;
                
               
                
            }
            else
            {
                _gaugeResultImage.sprite = _clearSprite;



                // Perfect is checked before FullCombo, so a play shows at most one badge sprite.
                if (_saveHolder.LatestMusicClearType == MusicClearType.Perfect)
                {
                    _fullComboImage.sprite = _perfectSprite;
                    _fullComboImage.gameObject.SetActive(true);


                }
                else if (_saveHolder.LatestMusicClearType == MusicClearType.FullCombo)
                {
                    _fullComboImage.sprite = _fullComboSprite;
                    _fullComboImage.gameObject.SetActive(true);
                }

            }

            _jacketImage.sprite = _saveHolder.LatestMusic.Jacket;
            
            // The title is resolved for the language stored in the current save data.
            _musicTitleText.text = _saveHolder.LatestMusic.GetMusicName(_saveManager.Current.Language);
            
            
            // The level number comes from the song's own field for the chosen difficulty, for
            // example "Lv 7". A difficulty not listed here leaves the text unchanged.
            switch (_saveHolder.SelectedDifficulty)
            {
                case DifficultyType.Easy:
                    _musicLevelText.text = "Lv " + _saveHolder.LatestMusic.EasyDifficulity.ToString();
                    break;
                
                case DifficultyType.Normal:
                    _musicLevelText.text = "Lv " + _saveHolder.LatestMusic.NormalDifficulity.ToString();
                    break;
                
                case DifficultyType.Hard:
                    _musicLevelText.text = "Lv " + _saveHolder.LatestMusic.HardDifficulity.ToString();
                    break;
                
                case DifficultyType.VeryHard:
                    _musicLevelText.text = "Lv " + _saveHolder.LatestMusic.VeryHardDifficulity.ToString();
                    break;
            }

	            // _musicLevelSprites is ordered Easy, Normal, Hard, VeryHard, at indices 0 to 3.
	            switch (_saveHolder.SelectedDifficulty)
{
    case DifficultyType.Easy:
        _musicLevelImage.sprite = _musicLevelSprites[0];
        break;
    case DifficultyType.Normal:
        _musicLevelImage.sprite = _musicLevelSprites[1];
        break;
    case DifficultyType.Hard:
        _musicLevelImage.sprite = _musicLevelSprites[2];
        break;
    case DifficultyType.VeryHard:
        _musicLevelImage.sprite = _musicLevelSprites[3];

        break;


}


            // Both rank arrays are indexed by (int)LatestMusicRank, so their entries must follow
            // the rank enum's order.
            _musicRankBackImage.sprite = _musicRankBackSprites[(int)_saveHolder.LatestMusicRank];
            _musicRankFrontImage.sprite = _musicRankFrontSprites[(int)_saveHolder.LatestMusicRank];



            // Indices 0, 1 and 2 map to Daia, Hikaru and Seika. Any other character leaves both
            // sprites as set in the scene.
            switch (_saveHolder.SelectedCharacter)
            {
                case CharacterType.Daia:
                    _backLeftGroundImage.sprite = _backLeftGroundSprites[0];
                    _characterCommentImage.sprite = _clearCommentSprites[0];
                    break;

                case CharacterType.Hikaru:
                    _backLeftGroundImage.sprite = _backLeftGroundSprites[1];
                    _characterCommentImage.sprite = _clearCommentSprites[1];
                    break;

                case CharacterType.Seika:
                    _backLeftGroundImage.sprite = _backLeftGroundSprites[2];
                    _characterCommentImage.sprite = _clearCommentSprites[2];
                    break;
            }

            // Collapses the bubble to zero scale so it stays invisible until ShowCharacterComment
            // scales it up.
            _characterCommentTransform.localScale = Vector3.zero;
        }


        /// <summary>
        /// Starts a 0.1 second OutBack tween to full scale and sets the text immediately, so the
        /// new text is visible while the bubble grows.
        /// </summary>
        public void ShowCharacterComment(string text)
        {

            _characterCommentTransform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);
            _characterCommentText.text = text;
        }


        /// <summary>
        /// Shrinks the bubble back to zero over 0.1 seconds with InBack easing and leaves the text
        /// unchanged.
        /// </summary>
        public void HideCharacterComment()
        {

            _characterCommentTransform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InBack);
            
        }


        // Update is called once per frame
        void Update()
        {

        }
    }
}
