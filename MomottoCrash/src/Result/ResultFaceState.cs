/*
 * Picks the result screen's face sprite and its position from the latest play in the injected save
 * holder when the state begins. The checks run in order, and each later one overrides the earlier
 * ones. Rank comes first. A failed clear then forces the bad face. Last, a perfect clear on Hard
 * or VeryHard forces the top rare face. So a perfect clear on Easy or Normal keeps the face chosen
 * by rank.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Result
{
    public class ResultFaceState : StateBehaviour
    {
        [SerializeField] private Sprite _badFace;
        [SerializeField] private Sprite _goodFace;
        [SerializeField] private Sprite _rareFace;
        [SerializeField] private Sprite _rareFaceMost;
        [SerializeField] private SpriteRenderer _faceRenderer;
        [SerializeField] private Transform _faceTransform;
        [SerializeField] private Vector2 _facePositionDefault;

        [Inject] private OnePlaySaveHolder _saveHolder;


        public override void OnStateBegin()
        {
            Debug.Log(_saveHolder.LatestMusicClearType);
            
            // Ranks M through MMM get the rare face centered at zero. Every other rank gets the
            // good face at the default offset.
            switch (_saveHolder.LatestMusicRank)
            {
                case MusicRank.MMM:
                case MusicRank.MM:
                case MusicRank.M:
                    _faceRenderer.sprite = _rareFace;
                    _faceTransform.localPosition = Vector2.zero;
                    break;
                default:
                    _faceRenderer.sprite = _goodFace;
                    _faceTransform.localPosition = Vector2.zero + _facePositionDefault;
                    break;
            }

            // A failed play shows the bad face at the default offset, whatever the rank was.
            if (_saveHolder.LatestMusicClearType == MusicClearType.Failed)
            {
                _faceRenderer.sprite = _badFace;
                _faceTransform.localPosition = Vector2.zero + _facePositionDefault;
            }
            
            // This check runs after the failure case, so it wins over both earlier choices.
            if(_saveHolder.LatestMusicClearType == MusicClearType.Perfect)
            {
                if (_saveHolder.SelectedDifficulty == DifficultyType.Hard ||
                    _saveHolder.SelectedDifficulty == DifficultyType.VeryHard)
                {
                    _faceRenderer.sprite = _rareFaceMost;
                    _faceTransform.localPosition = Vector2.zero;
                }
            }
        }
    }
}
