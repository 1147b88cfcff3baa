/*
 * Fills one row of the music select list: title and jacket, clear type badge, rank icon, and the
 * difficulty group with level and score. Each setter writes straight to serialized UI references
 * and keeps no state of its own, so a caller can refresh any part of a row in any order. Locked
 * songs that are not the tutorial show placeholder text in place of their real title and level.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MomottoCrash
{
    public sealed class MusicSelectRow : MonoBehaviour
    {
        [SerializeField] private Image _clearTypeImage;
        [SerializeField] private Image _clearTypeTextImage;
        [SerializeField] private TextMeshProUGUI _musicName;
        [SerializeField] private Image _musicJacket;
        [SerializeField] private CanvasGroup _easyCanvasGroup;
        [SerializeField] private CanvasGroup _normalCanvasGroup;
        [SerializeField] private CanvasGroup _hardCanvasGroup;
        [SerializeField] private ImageText _score;
        [SerializeField] private Image _musicRankImage;
        [SerializeField] private Sprite[] _clearRankSprite;
        [SerializeField] private Sprite[] _clearTypeTextSprite;
        [SerializeField] private Vector2 _positionTitleDefault;
        [SerializeField] private Vector2 _positionTitleTutorial;
        [SerializeField] private Image _difficulityImageBase;
        [SerializeField] private TextMeshProUGUI _difficulityImageText;
        [SerializeField] private TextMeshProUGUI _difficulityLevelText;
        [SerializeField] private GameObject _difficulityGroup;
        /// <summary>
        /// Alpha for the difficulty groups that do not match the difficulty passed in; the matching
        /// group gets full alpha.
        /// </summary>
        private const float UnselectedAlpha = 0.5f;

        public void SetMusicName(string musicName, bool isTutorial, Sprite jacket, bool isUnlocked)
        {
            // Tutorial entries always show their real name, even when locked, and the jacket
            // sprite is set in both branches.
            if (!isTutorial && !isUnlocked)
            {
                _musicName.text = "???";
                _musicJacket.sprite = jacket;
            }
            else
            {
                _musicName.text = musicName;
                _musicJacket.sprite = jacket;
            }

            // Tutorial rows move the title to their own position and hide the whole difficulty
            // group.
            if (!isTutorial)
            {
                _musicName.transform.localPosition = _positionTitleDefault;
                _difficulityGroup.SetActive(true);
            }
            else
            {
                _musicName.transform.localPosition = _positionTitleTutorial;
                _difficulityGroup.SetActive(false);
            }
        }

        public void SetClearType(
            MusicClearType type,
            Sprite typeSprite)
        {
            _clearTypeImage.sprite = typeSprite;
            _clearTypeImage.SetNativeSize();
            // With no sprite, the badge turns fully transparent and the clear text moves up to
            // -12.5 to fill its space; with a sprite, the text sits lower at -42.5, below the
            // badge.
            if (typeSprite == null)
            {
                _clearTypeImage.color = new Color(1, 1, 1, 0);
                _clearTypeTextImage.transform.localPosition = new Vector3(0, -12.5f, 0);
            }
            else
            {
                _clearTypeImage.color = new Color(1, 1, 1, 1);
                _clearTypeTextImage.transform.localPosition = new Vector3(0, -42.5f, 0);
            }

            // The enum value indexes the sprite array directly, so the array must follow the
            // MusicClearType order and hold an entry for each value passed in.
            _clearTypeTextImage.sprite = _clearTypeTextSprite[(int)type];
            _clearTypeTextImage.SetNativeSize();
        }

        public void SetRank(MusicRank rank)
        {
            // Indexing happens before the None check, so the rank sprite array needs an entry at
            // the None position too.
            _musicRankImage.sprite = _clearRankSprite[(int)rank];
            _musicRankImage.SetNativeSize();
            if (rank == MusicRank.None)
            {
                _musicRankImage.enabled = false;
            }
            else
            {
                _musicRankImage.enabled = true;
            }
        }

        public void SetDifficultyAndScore(
            DifficultyType difficulty,
            int level,
            int score,
            Color color,
            bool isUnlocked)
        {
            // Example: Normal gives alphas 0.5, 1 and 0.5; VeryHard has no group of its own here,
            // so all three dim to 0.5.
            _easyCanvasGroup.alpha = difficulty == DifficultyType.Easy ? 1f : UnselectedAlpha;
            _normalCanvasGroup.alpha = difficulty == DifficultyType.Normal ? 1f : UnselectedAlpha;
            _hardCanvasGroup.alpha = difficulty == DifficultyType.Hard ? 1f : UnselectedAlpha;

            _difficulityImageBase.color = color;
            if (isUnlocked)
            {
                _difficulityLevelText.text = level.ToString();
            }
            else
            {
                _difficulityLevelText.text = "?";
            }

            // A value outside these four cases leaves the previous label text in place.
            switch (difficulty)
            {
                case DifficultyType.Easy:
                    _difficulityImageText.text = "EASY";
                    break;
                case DifficultyType.Normal:
                    _difficulityImageText.text = "NORMAL";
                    break;
                case DifficultyType.Hard:
                    _difficulityImageText.text = "HARD";
                    break;
                case DifficultyType.VeryHard:
                    _difficulityImageText.text = "VERY HARD";
                    break;
            }

            // The score is written even when the song is locked.
            _score.Set(score);
        }
    }
}
