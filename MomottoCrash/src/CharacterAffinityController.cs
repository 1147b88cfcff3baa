/*
 * Turns the points earned in the latest play into a saved affinity gain for the selected
 * character, then replays that gain on a gauge one step at a time. Start runs AddAffinityPoints,
 * which reads the save, works out the before (_pre*) and after (_new*) level, mid level and point,
 * and saves the after state. StartAnimation then sets the gauge to the before state. Each
 * ProceedAnimation call plays at most one step (a level-up, one mid-level cell or a plain slide)
 * and advances _currentLevel or _currentMidLevel, so reaching the after state takes several calls
 * made while IsAnimating is false. The call that finds the gauge at the after state returns true.
 */
using System;
using DG.Tweening;
using MornSound;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using ChocDino.UIFX;

namespace MomottoCrash
{
    public class CharacterAffinityController : MonoBehaviour
    {
        // デバッグ用ポイント加算
        [Header("Debug")]
        public int _debugAddPoint = 0;

        [Header("SE")]
        [SerializeField] AudioClip _midPoint;
        [SerializeField] AudioClip _peaceGet;
        [SerializeField] AudioClip _levelUpPoint;
        [SerializeField] AudioClip _complete;
        [SerializeField] AudioSource _gaugeMoveLoop;
        [SerializeField] private CharacterAffinityLevelConfig _levelConfig;
        [SerializeField] CharacterAffinityPointConfig _characterAffinityPointConfig;
        [Inject] SaveManager _saveManager;
        [Inject] OnePlaySaveHolder _onePlayHolder;
        [Inject] CommonSeSource _sound;

        #region MainUI

        [Header("UI Main")]
        [SerializeField]
        private TextMeshProUGUI _levelText;

        [SerializeField]
        private Slider _affinitySlider;

        [SerializeField]
        private GameObject _BannerMainImage;

        [SerializeField]
        private RectTransform _Soul;

        /// <summary>
        /// Index mid level - 1 bursts when that mid-level cell fills, and the last entry bursts on
        /// a level-up, so the array needs at least MaxMidLevel - 1 entries.
        /// </summary>
        [SerializeField]
        private ParticleSystem[] _goalParticles;

        /// <summary>
        /// One entry per mid-level cell, indexed by mid level - 1.
        /// </summary>
        [Serializable]
        public class MidLevelUI
        {
            public Image midLevelFlag; // 中間レベルの背景フラグ
            public Image midLevelCell; // 中間レベルセル
            public GlowFilter glowFilter; // 枠光アニメーション
        }

        [Header("各中間レベルUI")]
        [SerializeField]
        private MidLevelUI[] _midLevelUIs;

        #endregion

        #region UI_PeaceGet

        [Header("UI PeaceGet")]
        [SerializeField]
        Transform _tranPeaceGet;

        [SerializeField]
        Image _imagePeaceGet;

        #endregion

        #region UI_Complete

        [Header("UI Complete")]
        [SerializeField]
        Transform _TranCompleteWindow;

        #endregion

        // 演出中か
        bool _isAnimating;

        // 演出完了したか
        bool _isCompleted;

        // 現在ポイントレベル
        int _currentLevel;

        // 現在ポイント中間レベル
        int _currentMidLevel;

        // 前回ポイント
        int _prePoint;

        // リザルト報酬ON
        bool _isShowReward;

        /// <summary>
        /// CharacterAffinityController.ProceedAnimationの実行中か
        /// </summary>
        /// <returns></returns>
        public bool IsAnimating() => _isAnimating;

        /// <summary>
        /// CharacterAffinityController.ProceedAnimationの完了を返却
        /// </summary>
        /// <returns></returns>
        public bool IsCompleted() => _isCompleted;

        //レベルアップ
        public bool IsShowReward() => _isShowReward;

        /// <summary>
        /// The level the gauge currently shows, which the level-up step raises by one, so it can
        /// trail the saved level while steps remain.
        /// </summary>
        public int CurrentLevel => _currentLevel;

        /// <summary>
        /// The order matters: StartAnimation and UpdateMidLevelUI read the before values and
        /// _prePoint that AddAffinityPoints sets.
        /// </summary>
        public void Start()
        {
            AddAffinityPoints();
            StartAnimation();
            UpdateMidLevelUI();
        }

        /// <summary>
        /// Every step starts the loop sound, but the slide-only step's completion handler does not
        /// stop it, so this per-frame check stops it whenever no step is running or the animation
        /// has completed.
        /// </summary>
        private void Update()
        {
            if (!_isAnimating || _isCompleted)
            {
                _gaugeMoveLoop.Stop();
            }
        }

        /// <summary>
        /// AddAffinityPoints sets all of these, with _prePoint, on both of its paths before
        /// StartAnimation reads them.
        /// </summary>
        private int _preLevel = 1;
        private int _preMidLevel = 1;
        private int _newLevel = 5;
        private int _newMidLevel = 5;
        private int _newPoint = 40;

        #region UI中間レベル

        /// <summary>
        /// Paints cells from _currentMidLevel: cells below it at half alpha, the current one opaque
        /// with its glow on, later ones opaque without glow. For example, with _currentMidLevel 3,
        /// indices 0-1 are dimmed, index 2 glows and the rest stay plain.
        /// </summary>
        public void UpdateMidLevelUI()
        {
            for (int i = 0; i < _midLevelUIs.Length; i++)
            {
                _midLevelUIs[i].midLevelFlag.color = new Color(1, 1, 1, 0);
                _midLevelUIs[i].midLevelCell.color = new Color(1, 1, 1, 0);
                _midLevelUIs[i].glowFilter.enabled = false;

                if (i < _currentMidLevel - 1)
                {
                    _midLevelUIs[i].midLevelFlag.color = new Color(1, 1, 1, 0.5f);
                    _midLevelUIs[i].midLevelCell.color = new Color(1, 1, 1, 0.5f);
                    _midLevelUIs[i].glowFilter.enabled = false;
                }
                else if (i == _currentMidLevel - 1)
                {
                    _midLevelUIs[i].midLevelFlag.color = new Color(1, 1, 1, 1);
                    _midLevelUIs[i].midLevelCell.color = new Color(1, 1, 1, 1);
                    _midLevelUIs[i].glowFilter.enabled = true;
                }
                else
                {
                    _midLevelUIs[i].midLevelFlag.color = new Color(1, 1, 1, 1);
                    _midLevelUIs[i].midLevelCell.color = new Color(1, 1, 1, 1);
                    _midLevelUIs[i].glowFilter.enabled = false;
                }
            }
        }

        public void MidLevelGlowFilterOff()
        {
            for (int i = 0; i < _midLevelUIs.Length; i++)
            {
                _midLevelUIs[i].glowFilter.enabled = false;
            }
        }

        /// <summary>
        /// Compares only the before state, so it stays true for the whole animation when the play
        /// started at max level and max mid level, and stays false otherwise, even after the gauge
        /// reaches max.
        /// </summary>
        bool CheckMaxLevelAndPoint()
        {
            return _preLevel == _levelConfig.MaxLevel
                   && _preMidLevel == _levelConfig.MaxMidLevel;
        }

        #endregion

// 一度だけ呼び出す。レベルとポイントを更新し計算しセーブする
        public void AddAffinityPoints()
        {
            var affinity =
                _saveManager.Current.GetCharacterAffinity(_onePlayHolder.SelectedCharacter.ToString());

            //上限レベル未満で前回の中間レベルが上限に達していた場合、レベルアップ
            if (affinity.Level < _levelConfig.MaxLevel
                && affinity.MidLevel == _levelConfig.MaxMidLevel)
            {
                // Promotes a record left at the top mid level below max level before any points
                // are added. With MaxMidLevel 5 and MaxLevel 3, Lv2-5 becomes Lv3-1 with 0 points.
                affinity.Level += 1;
                affinity.MidLevel = 1;
                affinity.Point = 0;
                Debug.Log("レベルの上限が変更されたため自動でレベルアップ");
            }

            // The gain accumulates in the copy, which is the one saved, while affinity keeps the
            // before state for _prePoint and the logs.
            var copy = affinity.MakeCopy();

            // すでにレベルが最大に達しているか
            _preLevel = affinity.Level;
            _preMidLevel = affinity.MidLevel;
            // A play that starts at max level and max mid level adds nothing and skips saving, so
            // the after state equals the before state.
            if (CheckMaxLevelAndPoint())
            {
                _prePoint = affinity.Point;
                _newLevel = affinity.Level;
                _newMidLevel = affinity.MidLevel;
                _newPoint = affinity.Point;
                Debug.Log("[親密度ポイント] 最大レベル+最大ポイントに到達しているためポイント加算なし");
                return;
            }

            // クリア失敗かつランクDの場合は少量の加算
            if (_onePlayHolder.LatestMusicClearType == MusicClearType.Failed
                && _onePlayHolder.LatestMusicRank == MusicRank.D)
            {
                Debug.Log("[親密度ポイント] クリアランクD以下かつFAILEDのためポイント微増");
                // Overwrites the holder's earned points with 10, and that value is then added
                // below.
                _onePlayHolder.LatestAddCharacterAffinityPoint = 10;
            }

            if (_debugAddPoint > 0 && Application.isEditor)
            {
                copy.Point += _debugAddPoint;
            }
            else
            {
                copy.Point += _onePlayHolder.LatestAddCharacterAffinityPoint;
            }

            // 必要ポイントを超えた分だけ中間レベルを上げる
            while (copy.MidLevel < _levelConfig.MaxMidLevel)
            {
                // Each pass spends one mid level's worth of points at the current level, grants
                // DefaultGetPanelPeaceCount pieces and marks a new piece as unseen. Example with
                // 100 required and MaxMidLevel 5: mid 2 with 30 + 250 points goes to mid 3 with
                // 180, then to mid 4 with 80, and stops because 80 < 100.
                var required = _levelConfig.GetRequiredMidLevelPointsForLevel(copy.Level);
                if (copy.Point < required) break;

                copy.Point -= required;
                copy.MidLevel += 1;
                copy.HavePeaceCount += _characterAffinityPointConfig.DefaultGetPanelPeaceCount;
                copy.isCheckNewPeace = false; // 新規ピース確認がまだ行われていないことにする
            }

            // Reaching the top mid level rolls into the next level at mid 1 with 0 points,
            // dropping any leftover. At MaxLevel this moves to MaxLevel + 1, which the clamp below
            // turns into MaxLevel at MaxMidLevel with 0 points.
            if (copy.Level <= _levelConfig.MaxLevel && copy.MidLevel >= _levelConfig.MaxMidLevel)
            {
                copy.Level += 1;
                copy.Point = 0;
                copy.MidLevel = 1;
                Debug.Log("midLevelが最大になったらlevelを上げてmidLevelを1に戻す");
            }

            if (copy.Level > _levelConfig.MaxLevel)
            {
                copy.Level = _levelConfig.MaxLevel;
                copy.Point = 0;
                copy.MidLevel = _levelConfig.MaxMidLevel;
                Debug.Log("Levelが最大を超えたので最大値に補正");
            }

            // The record is saved here, before any animation runs, so the gauge steps only replay
            // an outcome that is already stored.
            _saveManager.Current.RegisterCharacterAffinity(copy);
            _saveManager.Save();

            // _prePoint is read from affinity, which still holds the before state, including any
            // auto-promotion above.
            _prePoint = affinity.Point;
            _newLevel = copy.Level;
            _newMidLevel = copy.MidLevel;
            _newPoint = copy.Point;

            Debug.Log($"[親密度更新] {_onePlayHolder.SelectedCharacter.ToString()} Lv{_preLevel} - " +
                      $"{_preMidLevel}({_prePoint}) → Lv{_newLevel} - {_newMidLevel}({_newPoint})"
            );
            Debug.Log($"[親密度更新] {_onePlayHolder.SelectedCharacter.ToString()} 所持ピース数: " +
                      $"{affinity.HavePeaceCount} → {copy.HavePeaceCount}");
        }

        /// <summary>
        /// A level's gauge spans required * (MaxMidLevel - 1) and its position is required *
        /// (midLevel - 1) + point. With 100 required, MaxMidLevel 5, mid 3 and 40 points, maxValue
        /// is 400 and the slider starts at 240. The complete window is collapsed at once.
        /// </summary>
        private void StartAnimation()
        {
            _currentLevel = _preLevel;
            _currentMidLevel = _preMidLevel;
            _levelText.text = _currentLevel.ToString();
            _affinitySlider.maxValue =
                (_levelConfig.GetRequiredMidLevelPointsForLevel(_currentLevel)) * (_levelConfig.MaxMidLevel - 1);
            int pointValue = (_levelConfig.GetRequiredMidLevelPointsForLevel(_currentLevel)) *
                             (_currentMidLevel - 1) + _prePoint;

            _affinitySlider.value = pointValue;

            Debug.Log($"[親密度アニメーション] スライダー初期値 : " +
                      _affinitySlider.value.ToString() +
                      " / " +
                      _affinitySlider.maxValue.ToString());

            _isCompleted = false;

            _TranCompleteWindow.DOScaleY(0, 0);
        }

        /// <summary>
        /// Plays one step toward the after state and returns true once the gauge matches it, or at
        /// once when the play started at max. A call made while a step runs, or after completion,
        /// returns false, and so does the call that starts a step.
        /// </summary>
        public bool ProceedAnimation(float duration, float delay)
        {
            //すでに最大レベルに到達してるか
            if (CheckMaxLevelAndPoint())
            {
                MidLevelGlowFilterOff();
                return true;
            }

            UpdateMidLevelUI();
            // A reward shown by the previous step is dismissed at the start of the next call: the
            // complete window collapses, the banner returns and the piece panel slides out to x
            // 1065.
            if (_isShowReward)
            {
                _isShowReward = false;
                _TranCompleteWindow.DOScaleY(0, 0.1f);
                _BannerMainImage.SetActive(true);

                _tranPeaceGet.DOLocalMoveX(1065, 0.2f);
                _imagePeaceGet.DOFade(0, 0.2f);
            }

            // 演出終了レベルが最大超えていたら最大レベルに
            if (_newLevel > _levelConfig.MaxLevel)
            {
                _newLevel = _levelConfig.MaxLevel;
                _newMidLevel = _levelConfig.MaxMidLevel;
                _newPoint = 0;
            }

            // The target gauge position, using the StartAnimation formula with the after level's
            // requirement.
            int newPointValue = (_levelConfig.GetRequiredMidLevelPointsForLevel(_newLevel)) *
                                (_newMidLevel - 1) + _newPoint;

            Debug.Log("[newPointValue]" + newPointValue + "[slider value]" + _affinitySlider.value);

            if (_isAnimating || _isCompleted) return false;

            // The animation is finished when the gauge sits at the target on the target level, or
            // on MaxLevel; otherwise a step starts below.
            if ((_currentLevel == _newLevel &&
                 Mathf.Approximately(_affinitySlider.value, newPointValue)) ||
                (_currentLevel == _levelConfig.MaxLevel &&
                 Mathf.Approximately(_affinitySlider.value, newPointValue)))
            {
                _isCompleted = true;
                MidLevelGlowFilterOff();
                return true;
            }

            //値が入っているのか確認ログ
            if (Mathf.Approximately(_affinitySlider.value, newPointValue))
            {
                Debug.Log("[親密度アニメーション] スライダーの値が目標値に到達しています");
            }

            if (_currentLevel == _levelConfig.MaxLevel && _currentMidLevel == _levelConfig.MaxMidLevel)
            {
                Debug.Log("[親密度アニメーション] 現在レベルが最大レベルに到達しています");
            }


            _isAnimating = true;

            int currentMaxPointValue =
                _levelConfig.GetRequiredMidLevelPointsForLevel(_currentLevel) * (_levelConfig.MaxMidLevel - 1);

            Debug.Log("[現在レベルのポイント最大値]" + currentMaxPointValue);

            //それぞれの演出ブロック
            if (_currentLevel < _newLevel ||
                (_currentLevel == _levelConfig.MaxLevel && newPointValue == currentMaxPointValue
                                                        && !_isCompleted))
            {
                //親密度レベル演出 _currentMidLevelがすべて埋まっている前提。
                _gaugeMoveLoop.Play();
                // The level-up step runs while the gauge is below the target level, or on MaxLevel
                // when the full gauge is the target. It tweens toward required * MaxMidLevel, then
                // after delay either resets to the next level's range or, on MaxLevel, holds the
                // gauge full, and opens the complete window as the reward.
                int currentPointMax =
                    _levelConfig.GetRequiredMidLevelPointsForLevel(_currentLevel) * _levelConfig.MaxMidLevel;
                var sequence = DOTween.Sequence();
                sequence
                    .Append(_affinitySlider.DOValue(currentPointMax, duration))
                    .AppendCallback(() =>
                    {
                        _goalParticles[_goalParticles.Length - 1].Play();
                        _sound.Play(_levelUpPoint, 1.0f);
                        _gaugeMoveLoop.Stop();
                    })
                    .AppendInterval(delay)
                    .AppendCallback(() =>
                    {
                        // 画面演出後にレベルアップ判定
                        if (_currentLevel < _levelConfig.MaxLevel)
                        {
                            Debug.Log("[親密度アニメーション] レベルアップ！レベル" + _currentLevel + "→" +
                                      (_currentLevel + 1));
                            // The gauge is reset for the new level's segment size.
                            _affinitySlider.value = 0;
                            _currentLevel++;
                            _currentMidLevel = 1;
                            _levelText.text = _currentLevel.ToString();
                            _affinitySlider.maxValue =
                                (_levelConfig.GetRequiredMidLevelPointsForLevel(_currentLevel)) *
                                (_levelConfig.MaxMidLevel - 1);
                        }

                        else //currentLevel == _levelConfig.MaxLevelのとき
                        {
                            Debug.Log("[親密度アニメーション] 最大レベルに到達したためレベルとポイントを最大値に補正");
                            _levelText.text = _currentLevel.ToString();
                            // On MaxLevel the gauge is held at maxValue, which equals the clamped
                            // target, so the next call completes.
                            _affinitySlider.value = _affinitySlider.maxValue;
                            _affinitySlider.maxValue =
                                (_levelConfig.GetRequiredMidLevelPointsForLevel(_levelConfig.MaxLevel)) *
                                (_levelConfig.MaxMidLevel - 1);
                        }

                        _isAnimating = false;
                        _isShowReward = true;

                        _TranCompleteWindow.DOScaleY(1, 0.1f);
                        _BannerMainImage.SetActive(false);

                        _sound.Play(_complete, 1.0f);
                    });
            }
            else if (_currentMidLevel == _newMidLevel)
            {
                // スライダー演出だけ
                _gaugeMoveLoop.Play();
                // Slide-only step for a move within one mid level; its completion handler only
                // clears _isAnimating.
                _affinitySlider.DOValue(newPointValue, duration).OnComplete(() =>
                {
                    _isAnimating = false;
                });
            }
            else
            {
                //中間レベルの演出
                _gaugeMoveLoop.Play();
                // The mid-level step slides straight to the start of the target mid level but
                // raises _currentMidLevel by one, so gaining several mid levels takes one call per
                // cell. With 100 required, going from mid 2 to mid 4 slides to 300 and lights cell
                // 1. The next call stays at 300 and lights cell 2, and a third call slides on
                // within mid 4.
                int pointMaxValue = _levelConfig.GetRequiredMidLevelPointsForLevel(_currentLevel) *
                                    (_newMidLevel - 1);

                var sequence = DOTween.Sequence();
                sequence
                    .Append(_affinitySlider.DOValue(pointMaxValue, duration))
                    .AppendCallback(() =>
                    {
                        // The callbacks read _currentMidLevel when they run, so this lights the
                        // cell just filled, before the increment below.
                        _goalParticles[_currentMidLevel - 1].Play();
                        _midLevelUIs[_currentMidLevel - 1].midLevelCell.DOFade(1, 0.8f);
                        _sound.Play(_midPoint, 1.0f);
                        _gaugeMoveLoop.Stop();
                    })
                    .AppendInterval(delay)
                    .AppendCallback(() =>
                    {
                        _currentMidLevel++;

                        // The piece panel jumps to x -1065 and slides in to 0; the next call
                        // slides it out to 1065.
                        _tranPeaceGet.DOLocalMoveX(-1065, 0f);
                        _tranPeaceGet.DOLocalMoveX(0, 0.2f).SetEase(Ease.OutQuint);
                        _imagePeaceGet.DOFade(1, 0.2f);

                        _sound.Play(_peaceGet, 1.0f);
                    })
                    .AppendInterval(delay)
                    .AppendCallback(() =>
                    {
                        _isAnimating = false;
                        _isShowReward = true;
                    });
            }

            // Only the completion check above sets _isCompleted, and that path returns early, so
            // the call that starts a step returns false here.
            return IsCompleted();
        }
    }
}
