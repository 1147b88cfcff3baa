/*
 * Drives the three-character selection screen: Select is the single place that updates the
 * affinity level and gauge, recolours the comment bubble and gauge, slides the three MenuChara
 * into centre, left and right slots, fades the matching explanation panel and plays a random
 * introduction voice with its localized line. Init restores the character stored in
 * OnePlaySaveHolder. SwipeToLeft and SwipeToRight rotate through the ring with Select. OnSelect
 * confirms the choice. _selected is the shared state that the swipes read and that Select writes,
 * and GetSelectedCharacter exposes it to the owning state.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public sealed class CharacterSelectController : MonoBehaviour
    {
        /// <summary>
        /// The three characters are laid out in a fixed ring: with Daia centred, Hikaru sits right
        /// and Seika left, and the swipe methods follow the same ring.
        /// </summary>
        [SerializeField] private MenuChara _daia;
        [SerializeField] private MenuChara _hikaru;
        [SerializeField] private MenuChara _seika;
        [SerializeField] private CanvasGroup _daiaExplainCg;
        [SerializeField] private CanvasGroup _hikaruExplainCg;
        [SerializeField] private CanvasGroup _seikaExplainCg;
        [SerializeField] private Transform _front;
        [SerializeField] private Transform _back;
        [SerializeField] private TextMeshProUGUI _levelText;
        [SerializeField] private Slider _affinitySlider;
        [SerializeField] private CharacterAffinityLevelConfig _levelConfig;
        [Header("Comment")] 
        [SerializeField] private RectTransform _commentRect;
        [SerializeField] private Image _commentBase;
        [SerializeField] private TextMeshProUGUI _commentText;
        /// <summary>
        /// _commentBases, _gaugeColors and _gaugeOutsideImages are indexed 0, 1 and 2 for Daia,
        /// Hikaru and Seika, so each needs at least three entries.
        /// </summary>
        [SerializeField] private Sprite[] _commentBases;
        [Header("AffinitryGauge")]
        [SerializeField] private Image _gaugeOutside;
        [SerializeField] private Image _gaugeInside;
        [SerializeField] private Color[] _gaugeColors;
        [SerializeField] private Sprite[] _gaugeOutsideImages;
        
        [Inject] private readonly CommonVoiceSource _voiceSource;
        [Inject] private readonly OnePlaySaveHolder _saveHolder;
        [Inject] private readonly SaveManager _saveManager;
        [Inject] private readonly IVoiceGetter _voiceGetter;
        
        /// <summary>
        /// Current choice, written only by Select and read by the swipes, OnSelect and the state
        /// that owns this controller.
        /// </summary>
        private CharacterType _selected;
        
        public CharacterType GetSelectedCharacter()
        {
            return _selected;
        }
        public void Init()
        {
            // Runs with the default playVoice, so entering the screen plays an introduction voice
            // for the restored character.
            Select(_saveHolder.SelectedCharacter);
        }

        public void OnSelect()
        {
            // Writes the holder again even though Select already did, so the holder matches
            // _selected when the choice is confirmed.
            _saveHolder.SelectedCharacter = _selected;

            switch (_selected)
            {
                case CharacterType.Daia:
                    _daia.OnSelect();
                    break;
                case CharacterType.Hikaru:
                    _hikaru.OnSelect();
                    break;
                case CharacterType.Seika:
                    _seika.OnSelect();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Select(CharacterType character,bool playVoice = true)
        {
            _selected = character;
            // Stored on every change, not just on confirm, so backing out still keeps the last
            // character shown.
            _saveHolder.SelectedCharacter = character;
            var affinity = _saveManager.Current.GetCharacterAffinity(character.ToString());
            _levelText.text = affinity.Level.ToString();
            // The gauge covers all mid-levels of the current level, with the points needed per
            // mid-level taken as constant: if 100 points are needed and MaxMidLevel is 5, maxValue
            // is 400.
            _affinitySlider.maxValue = _levelConfig.GetRequiredMidLevelPointsForLevel(affinity.Level) * (_levelConfig.MaxMidLevel - 1);
            // Completed mid-levels plus the points into the current one; with 100 points per
            // mid-level, MidLevel 3 and Point 40, the value is 200 + 40 = 240.
            _affinitySlider.value = _levelConfig.GetRequiredMidLevelPointsForLevel(affinity.Level) * (affinity.MidLevel-1) +
                                    affinity.Point;
            // Snaps the bubble to zero scale before the 0.2 s OutBack tween, so it pops in again
            // on every change.
            _commentRect.DOScale(0,0);
            _commentRect.DOScale(1,0.2f).SetEase(Ease.OutBack);
            switch (character)
            {
                case CharacterType.Daia:
                    _commentBase.sprite = _commentBases[0];
                    _gaugeOutside.sprite = _gaugeOutsideImages[0];
                    _gaugeInside.color = _gaugeColors[0];
                    _daia.DOCenter();
                    _hikaru.DORight();
                    _seika.DOLeft();
                    break;
                case CharacterType.Hikaru:
                    _commentBase.sprite = _commentBases[1];
                    _gaugeOutside.sprite = _gaugeOutsideImages[1];
                    _gaugeInside.color = _gaugeColors[1];
                    _daia.DOLeft();
                    _hikaru.DOCenter();
                    _seika.DORight();
                    break;
                case CharacterType.Seika:
                    _commentBase.sprite = _commentBases[2];
                    _gaugeOutside.sprite = _gaugeOutsideImages[2];
                    _gaugeInside.color = _gaugeColors[2];
                    _daia.DORight();
                    _hikaru.DOLeft();
                    _seika.DOCenter();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(character), character, null);
            }

            // Moves the centred character under _front and the other two under _back.
            _daia.transform.SetParent(character == CharacterType.Daia ? _front : _back);
            _hikaru.transform.SetParent(character == CharacterType.Hikaru ? _front : _back);
            _seika.transform.SetParent(character == CharacterType.Seika ? _front : _back);
            // Stops any fade still running from an earlier quick swipe before starting the new
            // one, so two tweens never drive the same panel.
            _daiaExplainCg.DOKill();
            _daiaExplainCg.DOFade(character == CharacterType.Daia ? 1 : 0, 0.2f);
            _hikaruExplainCg.DOKill();
            _hikaruExplainCg.DOFade(character == CharacterType.Hikaru ? 1 : 0, 0.2f);
            _seikaExplainCg.DOKill();
            _seikaExplainCg.DOFade(character == CharacterType.Seika ? 1 : 0, 0.2f);
            if (playVoice)
            {
                var select = 0;
                switch (_selected)
                {
                    case CharacterType.Daia:
                        // Random.Range with ints excludes the upper bound, so select is a valid
                        // index into a non-empty Introduce; the same index reads KeyIntroduce, so
                        // the two arrays must line up entry for entry.
                        select = UnityEngine.Random.Range(0, _voiceGetter.Get(CharacterType.Daia).Introduce.Length);
                        _voiceSource.Play(_voiceGetter.Get(CharacterType.Daia).Introduce[select], 1.0f);
                        _commentText.text = _voiceGetter.Get(CharacterType.Daia).KeyIntroduce[select].Get(_saveManager.Current.Language);
                        break;
                    case CharacterType.Hikaru:
                        select = UnityEngine.Random.Range(0, _voiceGetter.Get(CharacterType.Hikaru).Introduce.Length);
                        _voiceSource.Play(_voiceGetter.Get(CharacterType.Hikaru).Introduce[select], 1.0f);
                        _commentText.text = _voiceGetter.Get(CharacterType.Hikaru).KeyIntroduce[select].Get(_saveManager.Current.Language);
                        break;
                    case CharacterType.Seika:
                        select = UnityEngine.Random.Range(0, _voiceGetter.Get(CharacterType.Seika).Introduce.Length);
                        _voiceSource.Play(_voiceGetter.Get(CharacterType.Seika).Introduce[select], 1.0f);
                        _commentText.text = _voiceGetter.Get(CharacterType.Seika).KeyIntroduce[select].Get(_saveManager.Current.Language);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Swipe left gives the character on the left: Daia goes to Seika, Seika to Hikaru, Hikaru
        /// to Daia. Any other value leaves the selection unchanged.
        /// </summary>
        public void SwipeToLeft()
        {
            switch (_selected)
            {
                case CharacterType.Daia:
                    Select(CharacterType.Seika);
                    break;
                case CharacterType.Hikaru:
                    Select(CharacterType.Daia);
                    break;
                case CharacterType.Seika:
                    Select(CharacterType.Hikaru);
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// Moves the opposite way round the ring: Daia goes to Hikaru, Hikaru to Seika, Seika to
        /// Daia.
        /// </summary>
        public void SwipeToRight()
        {
            switch (_selected)
            {
                case CharacterType.Daia:
                    Select(CharacterType.Hikaru);
                    break;
                case CharacterType.Hikaru:
                    Select(CharacterType.Seika);
                    break;
                case CharacterType.Seika:
                    Select(CharacterType.Daia);
                    break;
                default:
                    return;
            }
        }
    }
}
