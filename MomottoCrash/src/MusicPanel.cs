/*
 * Draws one row of the music list: song title, difficulty level badge, clear-type mark and
 * selection frame. SetMusic fills the whole row for a song. ChangeDifficulity redraws only the
 * clear mark and level badge when the difficulty changes, leaving the title and frame as they
 * were.
 */
using MornLocalize;
using MornSave;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class MusicPanel : MonoBehaviour
    {
        [Inject] private SaveManager _saveManager;
        [Inject] private OnePlaySaveHolder _saveHolder;

        [SerializeField] private Image _selectorFrame;

        [SerializeField] private Image _difficulityImage;

        [SerializeField] private TextMeshProUGUI _titleText;

        [SerializeField] private TextMeshProUGUI _difficulityText;

        [SerializeField] private Image _clearTypeImage;


        public float InitialY { get; set; }

        public void SetMusic(MusicMemo memo, bool isSelected, int level, Color color, Sprite clearTypeImage)
        {
            // A null sprite hides the mark by making it fully transparent rather than disabling
            // the image.
            if (clearTypeImage != null)
            {
                _clearTypeImage.color = new Color(1, 1, 1, 1);
                _clearTypeImage.sprite = clearTypeImage;
                _clearTypeImage.SetNativeSize();
            }
            else
            {
                _clearTypeImage.color = new Color(1, 1, 1, 0);
            }

            var isUnlocked =
                _saveManager.Current.IsUnlocked(memo);
            // Unlocked songs show their real title. Locked debug or tutorial songs also do, as
            // does any song in story mode. Every other locked song shows ???.
            if (isUnlocked || memo.isDbg || memo.isTutorial || _saveHolder.IsStoryMode)
            {
                _titleText.text = memo.GetMusicName(_saveManager.Current.Language);
            }
            else
            {
                _titleText.text = "???";
            }

            // The level shows only for a positive level on an unlocked song. Otherwise the badge
            // takes a fixed color and its text is cleared, so a level of 0 never appears.
            if (level > 0 & isUnlocked)
            {
                _difficulityImage.color = color;
                _difficulityText.text = level.ToString();
            }
            else
            {
                _difficulityImage.color = new Color32(57, 50, 99, 206);
                _difficulityText.text = null;
            }

            _selectorFrame.enabled = isSelected;
        }

        public void ChangeDifficulity(DifficultyType diff, int level, Color color, Sprite clearTypeImage,
            bool isUnlocked)
        {
            if (clearTypeImage != null)
            {
                _clearTypeImage.color = new Color(1, 1, 1, 1);
                _clearTypeImage.sprite = clearTypeImage;
                _clearTypeImage.SetNativeSize();
            }
            else
            {
                _clearTypeImage.color = new Color(1, 1, 1, 0);
            }

            // Unlike SetMusic, the unlock state here comes from the caller, and diff is not read
            // in this method.
            if (level > 0 & isUnlocked)
            {
                _difficulityImage.color = color;
                _difficulityText.text = level.ToString();
            }
            else
            {
                _difficulityImage.color = new Color32(57, 50, 99, 206);
                _difficulityText.text = null;
            }
        }
    }
}
