/*
 * Sets the result screen's difficulty label in Start from the selected difficulty: EASY, NORMAL or
 * HARD, each with its own fixed colour.
 */
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class ResultDifficultyText : MonoBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;

        [SerializeField] TextMeshProUGUI _text;

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {
            // Tutorial songs clear the label and skip the difficulty switch entirely.
            if (_saveHolder.LatestMusic.isTutorial)
            {
                _text.text = null;
                return;
            }

            // Any other difficulty, VeryHard included, matches no case and leaves the text and
            // colour as they are set in the scene.
            switch (_saveHolder.SelectedDifficulty)
            {
                case DifficultyType.Easy:
                    _text.text = "EASY";
                    _text.color = new Color32(124, 255, 246, 255);
                    break;
                case DifficultyType.Normal:
                    _text.text = "NORMAL";
                    _text.color = new Color32(255, 236, 107, 255);
                    break;
                case DifficultyType.Hard:
                    _text.text = "HARD";
                    _text.color = new Color32(255, 97, 126, 255);
                    break;
            }
        }
    }
}
