/*
 * Runs the song selection screen as an Arbor state: each frame it reads the input actions, moves
 * the shared _index through _musicMemos and redraws through UpdateRow or ChangeDifficulity. Both
 * redraws take the mode and difficulty from _saveHolder and the results and lock state from
 * _saveManager. They turn these into a level, colour, clear sprite and rank for the panels and the
 * detail row _curRow. In free mode the panels form a ring: Scroll tweens them one slot, rotates
 * the list and snaps the wrapped panel onto a slot saved by OnStateBegin, so OnStateBegin must run
 * before the first scroll.
 */
using System;
using System.Collections.Generic;
using Arbor;
using DG.Tweening;
using MornGlobal;
using MornSound;
using MornUGUI;
using MornUtil;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    /// <summary>
    /// Arbor state for the song list. It handles the wrapping panel scroll in free mode, the single
    /// fixed panel in story mode, difficulty switching, preview playback and transitions.
    /// </summary>
    public class MusicSelectState : StateBehaviour
    {
        //------------inject------------
        [Inject] private CommonSeSource _seSource;
        [Inject] private CommonVoiceSource _voiceSource;
        [Inject] private OnePlaySaveHolder _saveHolder;
        [Inject] private IVoiceGetter _voiceGetter;
        [Inject] private SaveManager _saveManager;
        //------------バインドするもの------------
        [SerializeField] private MusicSelectRow _curRow;
        /// <summary>
        /// Submit follows _next for a song that is not a tutorial and that is unlocked, flagged
        /// isDbg or reached in story mode, and _nextForTutorial for any tutorial song.
        /// </summary>
        [SerializeField] private StateLink _next;
        [SerializeField] private StateLink _nextForTutorial;
        /// <summary>
        /// Cancel follows _previous in free mode and _previousForStory in story mode.
        /// </summary>
        [SerializeField] private StateLink _previous;
        [SerializeField] private StateLink _previousForStory;
        [SerializeField] private StateLink _goOption;
        [SerializeField] private InputActionReference _option;
        [SerializeField]private InputActionReference _up;
        [SerializeField] private InputActionReference _down;
        [SerializeField] private InputActionReference _right;
        [SerializeField] private InputActionReference _left;
        [SerializeField] private AudioClip _ngClip;
        /// <summary>
        /// Songs in display order, addressed by _index. Every wrap in this class takes a modulo by
        /// Count, so the list must not be empty.
        /// </summary>
        [SerializeField] private List<MusicMemo> _musicMemos;
        /// <summary>
        /// The order of this list is rotated by ShiftPanelsUp and ShiftPanelsDown, so index 0 is
        /// always the panel in the topmost slot and the last index is the bottom one.
        /// </summary>
        [SerializeField] private List<MusicPanel> _musicPanels;
        [SerializeField] private MusicPanel _musicPanelForStory;
        [SerializeField] private GameObject _difficurityGroup;
        [Header("パネルの親")]
        [SerializeField] private GameObject _musicPanelObject;
        [SerializeField] private GameObject _musicPanelForStoryObject;
        [Header("クリアタイプ")]
        [SerializeField] private Sprite _clearImage_NoPlay;
        [SerializeField] private Sprite _clearImage_Failed;
        [SerializeField] private Sprite _clearImage_Clear;
        [SerializeField] private Sprite _clearImage_Full;
        [SerializeField] private Sprite _clearImage_Perfect;
        [Header("難易度カラー")]
        [SerializeField] private Color _colorEasy;
        [SerializeField] private Color _colorNormal;
        [SerializeField] private Color _colorHard;
        [SerializeField] private Color _colorVeryHard;
        [Header("曲")]
        [SerializeField] private MornSoundSourceType _sourceType;
        /// <summary>
        /// Focused song in _musicMemos. The wrapping arithmetic in OnStateUpdate keeps it in 0 to
        /// Count-1, and it changes as soon as the key is read, before the scroll tween ends.
        /// </summary>
        private int _index;
        private bool _voicePlayEnded;
        /// <summary>
        /// Slot in _musicPanels that shows the focused song. It must be less than the panel count.
        /// </summary>
        [SerializeField] private int _centerIndex = 5;
        /// <summary>
        /// Set by Scroll and cleared in its delayed callback. While it is true, further Scroll
        /// calls return without moving anything.
        /// </summary>
        private bool _isAnimating;
        /// <summary>
        /// Used both as the tween length and as the delay before the list rotation, so the rotation
        /// happens when the panels reach their new slots. RepeatRate (0.1 s) is longer than this,
        /// so held-key repeats normally arrive after the previous scroll has cleared _isAnimating.
        /// </summary>
        private const float ScrollDuration = 0.08f;

        /// <summary>
        /// Must match the spacing of the panels as laid out in the scene, or the wrapped panel will
        /// not line up after a scroll.
        /// </summary>
        private const float PanelSpacing = 130f;
        /// <summary>
        /// Y of each slot, in list order, filled in OnStateBegin and read only when a wrapped panel
        /// is snapped to the first or last slot.
        /// </summary>
        private List<float> _panelPositions;
        /// <summary>
        /// Seconds a direction key has been held since the last reset. The matching _canRepeat flag
        /// turns true once the initial hold delay has passed.
        /// </summary>
        private float _upHoldTime;
        private float _downHoldTime;
        private bool _canRepeatUp;
        private bool _canRepeatDown;
        /// <summary>
        /// Shows exactly one of the two panel parents: the scrolling group in free mode, the single
        /// story panel in story mode.
        /// </summary>
        public void MusicPanelActivate()
        {
            _musicPanelObject.SetActive(!_saveHolder.IsStoryMode);
            _musicPanelForStoryObject.SetActive(_saveHolder.IsStoryMode);
        }

        /// <summary>
        /// Records each panel's starting Y position. The recycling code moves wrapped panels back
        /// onto these slots, so this assumes the panels start in top-to-bottom order.
        /// </summary>
        public override void OnStateBegin()
        {
            // The list is rebuilt on every state entry. Because each scroll leaves the panels on
            // the saved slots in list order, entering again reads back the same slot positions.
            _panelPositions = new List<float>();
            foreach (var panel in _musicPanels)
            {
                var rect = panel.GetComponent<RectTransform>();
                _panelPositions.Add(rect.anchoredPosition.y);
            }
        }
        
        /// <summary>
        /// Points _index at the song held as LatestMusic by comparing each entry in turn, then
        /// redraws the whole screen around it.
        /// </summary>
        public void SetCurrentMusicIndex()
        {
            // If LatestMusic is not in the list, _index keeps its previous value.
            for (var i = 0; i < _musicMemos.Count; i++)
            {
                if (_musicMemos[i] != _saveHolder.LatestMusic)
                    continue;
                // i is already inside the list here, so the clamp leaves it unchanged.
                _index = Mathf.Clamp(i, 0, _musicMemos.Count - 1);
                break;
            }

            // The redraw runs even when no match was found, so the screen still reflects the
            // current _index and difficulty.
            UpdateRow();
        }

        /// <summary>
        /// Redraws the story panel, or every free-mode panel, together with the detail row for
        /// _index, and restarts the preview. It is called after each scroll and when the current
        /// index is set.
        /// </summary>
        private void UpdateRow()
        {
            //ストーリーモード
            if (_saveHolder.IsStoryMode)
            {
                // In story mode only the music at _index is shown, and it is always treated as
                // unlocked.
                var musicMemo = _musicMemos[_index];
                var language = _saveManager.Current.Language;
                Sprite clearTypeSprite = null;
                var result = _saveManager.Current.GetResult(musicMemo);
                var isUnlocked = _saveManager.Current.IsUnlocked(musicMemo);
                var level = 0;
                var clearType = MusicClearType.NoPlay;
                var score = 0;
                Color color = default;
                var rank = MusicRank.None;
                // Picks the result record and the chart level matching the selected difficulty. A
                // value outside the four cases keeps the defaults: level 0, NoPlay, score 0,
                // default colour and MusicRank.None.
                switch (_saveHolder.SelectedDifficulty)
                {
                    case DifficultyType.Easy:
                        clearType = result.Easy.ClearType;
                        score = result.Easy.Score;
                        level = musicMemo.EasyDifficulity;
                        color = _colorEasy;
                        rank = result.Easy.LatestRank;
                        break;
                    case DifficultyType.Normal:
                        clearType = result.Normal.ClearType;
                        score = result.Normal.Score;
                        level = musicMemo.NormalDifficulity;
                        color = _colorNormal;
                        rank = result.Normal.LatestRank;
                        break;
                    case DifficultyType.Hard:
                        clearType = result.Hard.ClearType;
                        score = result.Hard.Score;
                        level = musicMemo.HardDifficulity;
                        color = _colorHard;
                        rank = result.Hard.LatestRank;
                        break;
                    case DifficultyType.VeryHard:
                        clearType = result.VeryHard.ClearType;
                        score = result.VeryHard.Score;
                        level = musicMemo.VeryHardDifficulity;
                        color = _colorVeryHard;
                        rank = result.VeryHard.LatestRank;
                        break;
                }

                // Maps the clear type to its sprite. An unlisted clear type leaves the sprite
                // null.
                switch (clearType)
                {
                    case MusicClearType.NoPlay:
                        clearTypeSprite = _clearImage_NoPlay;
                        break;
                    case MusicClearType.Failed:
                        clearTypeSprite = _clearImage_Failed;
                        break;
                    case MusicClearType.Clear:
                        clearTypeSprite = _clearImage_Clear;
                        break;
                    case MusicClearType.FullCombo:
                        clearTypeSprite = _clearImage_Full;
                        break;
                    case MusicClearType.Perfect:
                        clearTypeSprite = _clearImage_Perfect;
                        break;
                }
                // Passes true where free mode passes the centre-panel flag, so the single story
                // panel is always drawn as the focused one.
                _musicPanelForStory.SetMusic(musicMemo,
                    true,
                    level,
                    color,
                    clearTypeSprite);
                // This check is always true inside the story branch, so the else branch never runs
                // here.
                if (_saveHolder.IsStoryMode)
                {
                    _curRow.SetMusicName(musicMemo.GetMusicName(language),
                        musicMemo.isTutorial,
                        musicMemo.Jacket,
                        true);
                }
                else
                {
                    var jacket = musicMemo.Jacket;
                    if (!isUnlocked && !musicMemo.isTutorial)
                    {
                        jacket = musicMemo.JacketHidden;
                    }

                    _curRow.SetMusicName(musicMemo.GetMusicName(language),
                        musicMemo.isTutorial,
                        jacket,
                        isUnlocked);
                }

                // The last argument is true where free mode passes isUnlocked, so the story row
                // always shows the score and level as unlocked.
                _curRow.SetDifficultyAndScore(_saveHolder.SelectedDifficulty, level, score, color, true);
                _curRow.SetClearType(clearType, clearTypeSprite);
                _curRow.SetRank(rank);
                // Unlike free mode, the preview starts here with no lock check, and loops until
                // something else stops the source.
                var sound = MornSoundSourceCtrl.I.GetSource(_sourceType);
                MornSoundUtil.MornPlay(sound, musicMemo.Preview);
                sound.loop = true;
                // The return keeps the free-mode loop below from redrawing the hidden scrolling
                // panels.
                return;
            }
           
            //フリースタイルの時
            for (var i = 0; i < _musicPanels.Count; i++)
            {
                // Maps panel i to a song and wraps at both ends. For example, with 10 songs,
                // _index 1 and center 5, panel 0 gets (1-5+10)%10 = 6.
                var offset = i - _centerIndex;
                var rowIndex = (_index + offset + _musicMemos.Count) % _musicMemos.Count;

                // This cannot be negative while _centerIndex stays at or below the song count,
                // because the count is added before the modulo.
                if (rowIndex < 0)
                {
                    rowIndex = 0;
                }
                // The locals are declared inside the loop, so each panel starts from the same
                // defaults and no value carries over from the previous panel.
                Sprite clearTypeSprite = null;
                var result = _saveManager.Current.GetResult(_musicMemos[rowIndex]);
                var level = 0;
                var clearType = MusicClearType.NoPlay;
                var score = 0;
                Color color = default;
                var rank = MusicRank.None;
                switch (_saveHolder.SelectedDifficulty)
                {
                    case DifficultyType.Easy:
                        clearType = result.Easy.ClearType;
                        score = result.Easy.Score;
                        level = _musicMemos[rowIndex].EasyDifficulity;
                        color = _colorEasy;
                        rank = result.Easy.LatestRank;
                        break;
                    case DifficultyType.Normal:
                        clearType = result.Normal.ClearType;
                        score = result.Normal.Score;
                        level = _musicMemos[rowIndex].NormalDifficulity;
                        color = _colorNormal;
                        rank = result.Normal.LatestRank;
                        break;
                    case DifficultyType.Hard:
                        clearType = result.Hard.ClearType;
                        score = result.Hard.Score;
                        level = _musicMemos[rowIndex].HardDifficulity;
                        color = _colorHard;
                        rank = result.Hard.LatestRank;
                        break;
                    case DifficultyType.VeryHard:
                        clearType = result.VeryHard.ClearType;
                        score = result.VeryHard.Score;
                        level = _musicMemos[rowIndex].VeryHardDifficulity;
                        color = _colorVeryHard;
                        rank = result.VeryHard.LatestRank;
                        break;
                }

                switch (clearType)
                {
                    case MusicClearType.NoPlay:
                        clearTypeSprite = _clearImage_NoPlay;
                        break;
                    case MusicClearType.Failed:
                        clearTypeSprite = _clearImage_Failed;
                        break;
                    case MusicClearType.Clear:
                        clearTypeSprite = _clearImage_Clear;
                        break;
                    case MusicClearType.FullCombo:
                        clearTypeSprite = _clearImage_Full;
                        break;
                    case MusicClearType.Perfect:
                        clearTypeSprite = _clearImage_Perfect;
                        break;
                }

                // The second argument marks the centre panel. The other panels get their own
                // song's level, colour and clear sprite for the selected difficulty.
                _musicPanels[i].SetMusic(_musicMemos[rowIndex],
                    i == _centerIndex,
                    level,
                    color,
                    clearTypeSprite);

                // Only the center panel updates the detail row, the preview audio and the held
                // selection.
                if (i == _centerIndex)
                {
                    // Uses _musicMemos[_index], not rowIndex. The two match only because offset is
                    // 0 here.
                    var musicMemo = _musicMemos[_index];
                    // Lock state and language are read only for the focused song, because only it
                    // feeds the detail row and the preview.
                    var isUnlocked = _saveManager.Current.IsUnlocked(musicMemo);
                    var language = _saveManager.Current.Language;
                    
                    if (_saveHolder.IsStoryMode)
                    {
                        _curRow.SetMusicName(musicMemo.GetMusicName(language),
                            musicMemo.isTutorial,
                            musicMemo.Jacket,
                            true);
                    }
                    else
                    {
                        var jacket = musicMemo.Jacket;
                        if (!isUnlocked && !musicMemo.isTutorial)
                        {
                            jacket = musicMemo.JacketHidden;
                        }

                        _curRow.SetMusicName(musicMemo.GetMusicName(language),
                            musicMemo.isTutorial,
                            jacket,
                            isUnlocked);
                    }
                    
                    // Passes the real lock state here, where the story branch above passes true.
                    _curRow.SetDifficultyAndScore(_saveHolder.SelectedDifficulty, level, score, color, isUnlocked);
                    _curRow.SetClearType(clearType, clearTypeSprite);
                    _curRow.SetRank(rank);
                    var sound = MornSoundSourceCtrl.I.GetSource(_sourceType);
                    // Locked songs stop the preview unless they are flagged isDbg or are the
                    // tutorial.
                    if (isUnlocked || musicMemo.isDbg || musicMemo.isTutorial)
                    {
                        MornSoundUtil.MornPlay(sound, musicMemo.Preview);
                        sound.loop = true;
                    }
                    else
                    {
                        sound.Stop();
                    }

                    // Story mode has already returned earlier in this method, so in this loop the
                    // focused song is always passed to _saveHolder.SetMusic.
                    if (!_saveHolder.IsStoryMode)
                    {
                        _saveHolder.SetMusic(musicMemo);
                    }
                }
            }
        }

        /// <summary>
        /// Animates every panel one step, then after ScrollDuration reorders the list and moves the
        /// panel that ran off screen to the opposite end. Input during the animation is dropped,
        /// but the caller has already changed _index.
        /// </summary>
        private void Scroll(bool isUp)
        {
            if (_isAnimating) return;
            _isAnimating = true;

            // Sign of the Y step for every panel: -1 for up and +1 for down, each step being
            // PanelSpacing units.
            var direction = isUp ? -1 : 1;

            foreach (var panel in _musicPanels)
            {
                var rect = panel.GetComponent<RectTransform>();
                // Up moves the panels down (direction -1 in Y), so the bottom panel is the one
                // that leaves the view.
                rect.DOAnchorPosY(rect.anchoredPosition.y + PanelSpacing * direction, ScrollDuration)
                    .SetEase(Ease.OutCubic);
            }

            // 配列をずらす処理（終了後に補正）
            DOVirtual.DelayedCall(ScrollDuration, () =>
            {
                // isUp is captured by the closure, so the callback rotates the same way the tween
                // moved.
                if (isUp)
                {
                    // 一番下のパネルを上に移動
                    var bottomPanel = _musicPanels[^1];
                    // The list must be shifted before the panel is repositioned, and UpdateRow
                    // must run after the shift so each panel i gets the right song.
                    ShiftPanelsDown();
                    // Snaps the panel without a tween, from one step below the bottom slot to the
                    // top slot. This hides the jump behind the rest of the list moving.
                    RepositionPanelToTop(bottomPanel);
                }
                else
                {
                    // 一番上のパネルを下に移動
                    var topPanel = _musicPanels[0];
                    // Down rotates the list the other way: the old top panel moves to the end and
                    // snaps to the bottom slot.
                    ShiftPanelsUp();
                    RepositionPanelToBottom(topPanel);
                }

                // After the rotation each panel keeps the song it had. For example, up with centre
                // 5 takes _index from 3 to 2; the panel that was at slot 2 showed 3+2-5 = 0 and
                // now at slot 3 gets 2+3-5 = 0. Only the wrapped panel and the centre flag change.
                UpdateRow();
                // Cleared only in the callback. If the tween were killed, scrolling would stay
                // blocked.
                _isAnimating = false;
            });
        }

        /// <summary>
        /// Rotates the list left by one, so [A,B,C] becomes [B,C,A]. A one-panel list is left
        /// unchanged.
        /// </summary>
        private void ShiftPanelsUp()
        {
            // 全体を上にシフトし、最も上のパネルを一番下に
            var topPanel = _musicPanels[0];
            for (var i = 0; i < _musicPanels.Count - 1; i++)
            {
                _musicPanels[i] = _musicPanels[i + 1];
            }

            _musicPanels[^1] = topPanel;
        }

        /// <summary>
        /// Rotates the list right by one, so [A,B,C] becomes [C,A,B]. Walking down from the end
        /// lets each slot be copied before it is overwritten.
        /// </summary>
        private void ShiftPanelsDown()
        {
            // 最も下のパネルを上に持ってくる
            var bottomPanel = _musicPanels[^1];
            for (var i = _musicPanels.Count - 1; i > 0; i--)
            {
                _musicPanels[i] = _musicPanels[i - 1];
            }

            _musicPanels[0] = bottomPanel;
        }

        /// <summary>
        /// Keeps the panel's X and sets its Y to the first saved slot. This needs OnStateBegin to
        /// have filled _panelPositions.
        /// </summary>
        private void RepositionPanelToTop(MusicPanel panel)
        {
            var rect = panel.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, _panelPositions[0]);
        }

        /// <summary>
        /// Keeps the panel's X and sets its Y to the last saved slot, the counterpart used after a
        /// downward scroll.
        /// </summary>
        private void RepositionPanelToBottom(MusicPanel panel)
        {
            var rect = panel.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, _panelPositions[^1]);
        }

        /// <summary>
        /// Each input is checked in turn in the same frame. No branch returns after calling
        /// Transition, so the later checks still run in that frame.
        /// </summary>
        public override void OnStateUpdate()
        {
            if (MornUGUIGlobal.I.InputSubmit.WasPerformedThisFrame())
            {
                // Reads _musicMemos[_index] like the unlock check: during a scroll UpdateRow sets
                // LatestMusic to it only when the scroll ends.
                if (!_musicMemos[_index].isTutorial)
                {
                    // Story mode and the isDbg flag both let a locked song through. Otherwise a
                    // locked song only plays the NG clip.
                    if ((_saveManager.Current.IsUnlocked(_musicMemos[_index]) || _saveHolder.IsStoryMode || _musicMemos[_index].isDbg))
                    {
                        _seSource.Play(MornUGUIGlobal.I.ButtonSubmitClip);
                        Transition(_next);
                    }
                    else
                    {
                        // The refusal clip goes through the voice source rather than the SE source
                        // used for the accepted submit.
                        _voiceSource.Play(MomottoGlobal.I.ButtonNgClip);
                    }
                }
                else
                {
                    // Tutorial songs skip the lock check entirely. They play a Go clip picked by
                    // RandomValue for the selected character, plus the big submit sound.
                    _voiceSource.Play(_voiceGetter.Get(_saveHolder.SelectedCharacter).Go.RandomValue());
                    _seSource.Play(MomottoGlobal.I.ButtonSubmitBigClip);
                    Transition(_nextForTutorial);
                }
            }

            // The same cancel sound plays in both modes; only the target link differs.
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                if (!_saveHolder.IsStoryMode)
                {
                    _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                    Transition(_previous);
                }
                else
                {
                    _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                    Transition(_previousForStory);
                }
            }

            // The option key works in both modes and at any point in the list.
            if (_option.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                Transition(_goOption);
            }

            if (_left.action.WasPerformedThisFrame())
            {
                // Left and right cycle through Easy, Normal and Hard only. If the difficulty is
                // VeryHard, this switch throws.
                _saveHolder.SelectedDifficulty = _saveHolder.SelectedDifficulty switch
                {
                    DifficultyType.Easy => DifficultyType.Hard,
                    DifficultyType.Normal => DifficultyType.Easy,
                    DifficultyType.Hard => DifficultyType.Normal,
                    _ => throw new ArgumentOutOfRangeException()
                };
                // Only the difficulty-dependent parts are redrawn, so the preview keeps playing
                // across a difficulty change.
                ChangeDifficulity();
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
            }

            // Right cycles the other way, Easy to Normal to Hard and back to Easy, and has the
            // same VeryHard limit as left.
            if (_right.action.WasPerformedThisFrame())
            {
                _saveHolder.SelectedDifficulty = _saveHolder.SelectedDifficulty switch
                {
                    DifficultyType.Easy => DifficultyType.Normal,
                    DifficultyType.Normal => DifficultyType.Hard,
                    DifficultyType.Hard => DifficultyType.Easy,
                    _ => throw new ArgumentOutOfRangeException()
                };
                ChangeDifficulity();
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
            }

            // Story mode shows one fixed song, so up and down are ignored.
            if (_saveHolder.IsStoryMode)
            {
                // This return comes after the difficulty keys, so left and right still work in
                // story mode.
                return;
            }
            // Holding a direction waits 0.25 s, then repeats every 0.1 s. The frame that arms the
            // repeat resets the timer, so the first repeat comes about 0.35 s after the press.
            const float HoldDelay = 0.25f;
            const float RepeatRate = 0.1f;
            //フリースタイルの時
            // 上ボタン処理
            if (_up.action.WasPerformedThisFrame())
            {
                // Adding Count before the modulo keeps the result non-negative: 0 goes to Count-1.
                _index = (_index - 1 + _musicMemos.Count) % _musicMemos.Count;
                // _index is already moved when Scroll runs, and the callback's UpdateRow reads the
                // new value.
                Scroll(true);
                _seSource.Play(MomottoGlobal.I.ButtonSougCursorClip);

                // Resetting here makes the hold delay count from this press rather than from an
                // earlier hold.
                _upHoldTime = 0f;
                _canRepeatUp = false;
            }
            else if (_up.action.IsPressed())
            {
                // Reached only on frames after the press while the key is still down, because the
                // press frame takes the branch above.
                _upHoldTime += Time.deltaTime;
                if (!_canRepeatUp && _upHoldTime > HoldDelay)
                {
                    _canRepeatUp = true;
                    _upHoldTime = 0f;
                }
                else if (_canRepeatUp && _upHoldTime > RepeatRate)
                {
                    _upHoldTime = 0f;
                    _index = (_index - 1 + _musicMemos.Count) % _musicMemos.Count;
                    Scroll(true);
                    _seSource.Play(MomottoGlobal.I.ButtonSougCursorClip);
                }
            }
            else
            {
                // Releasing the key disarms the repeat, so the next hold has to wait the full
                // delay again.
                _upHoldTime = 0f;
                _canRepeatUp = false;
            }
            // If up and down both fire in one frame, both change _index and cancel out, but the
            // second Scroll returns early, so only the up tween plays.
            if (_down.action.WasPerformedThisFrame())
            {
                // Wraps forward: with 10 songs, _index 9 goes to 0.
                _index = (_index + 1) % _musicMemos.Count;
                Scroll(false);
                _seSource.Play(MomottoGlobal.I.ButtonSougCursorClip);
                _downHoldTime = 0f;
                _canRepeatDown = false;
            }
            else if (_down.action.IsPressed())
            {
                // Mirrors the up timer: the arming frame resets the time, then one scroll follows
                // each time more than RepeatRate passes.
                _downHoldTime += Time.deltaTime;
                if (!_canRepeatDown && _downHoldTime > HoldDelay)
                {
                    _canRepeatDown = true;
                    _downHoldTime = 0f;
                }
                else if (_canRepeatDown && _downHoldTime > RepeatRate)
                {
                    _downHoldTime = 0f;
                    _index = (_index + 1) % _musicMemos.Count;
                    Scroll(false);
                    _seSource.Play(MomottoGlobal.I.ButtonSougCursorClip);
                }
            }
            else
            {
                _downHoldTime = 0f;
                _canRepeatDown = false;
            }
        }

        /// <summary>
        /// Refreshes only the difficulty-dependent parts. It does not change the song names or the
        /// preview.
        /// </summary>
        public void ChangeDifficulity()
        {
            // Updates the detail row from the focused song, then either the story panel or every
            // free-mode panel. It reuses UpdateRow's song-to-panel mapping but does not touch
            // names, jackets or the preview.
            var difficulity = _saveHolder.SelectedDifficulty;
            //------------一番上の人だけ変える------------
            var musicmemo = _musicMemos[_index];
            // In story mode this value is overridden by the later call that passes true; in free
            // mode it is what the row shows.
            var isUnlocked = _saveManager.Current.IsUnlocked(musicmemo);
            var result = _saveManager.Current.GetResult(musicmemo);
            var level = 0;
            var clearType = MusicClearType.NoPlay;
            var score = 0;
            Color color = default;
            var rank = MusicRank.None;
            // Same selection as in UpdateRow, including the defaults kept for a difficulty outside
            // the four cases.
            switch (difficulity)
            {
                case DifficultyType.Easy:
                    score = result.Easy.Score;
                    level = musicmemo.EasyDifficulity;
                    clearType = result.Easy.ClearType;
                    color = _colorEasy;
                    rank = result.Easy.LatestRank;
                    break;
                case DifficultyType.Normal:
                    score = result.Normal.Score;
                    level = musicmemo.NormalDifficulity;
                    clearType = result.Normal.ClearType;
                    color = _colorNormal;
                    rank = result.Normal.LatestRank;
                    break;
                case DifficultyType.Hard:
                    score = result.Hard.Score;
                    level = musicmemo.HardDifficulity;
                    clearType = result.Hard.ClearType;
                    color = _colorHard;
                    rank = result.Hard.LatestRank;
                    break;
                case DifficultyType.VeryHard:
                    score = result.VeryHard.Score;
                    level = musicmemo.VeryHardDifficulity;
                    clearType = result.VeryHard.ClearType;
                    color = _colorVeryHard;
                    rank = result.VeryHard.LatestRank;
                    break;
            }

            Sprite clearTypeSprite = null;
            switch (clearType)
            {
                case MusicClearType.NoPlay:
                    clearTypeSprite = _clearImage_NoPlay;
                    break;
                case MusicClearType.Failed:
                    clearTypeSprite = _clearImage_Failed;
                    break;
                case MusicClearType.Clear:
                    clearTypeSprite = _clearImage_Clear;
                    break;
                case MusicClearType.FullCombo:
                    clearTypeSprite = _clearImage_Full;
                    break;
                case MusicClearType.Perfect:
                    clearTypeSprite = _clearImage_Perfect;
                    break;
            }
            
            _curRow.SetDifficultyAndScore(difficulity, level, score, color, isUnlocked);
            _curRow.SetClearType(clearType, clearTypeSprite);
            _curRow.SetRank(rank);
            
            
            //------------ストーリーモードだったらパネルのほうを変える------------
            if (_saveHolder.IsStoryMode)
            {
                // In story mode the row is redrawn as unlocked, which overrides the isUnlocked
                // value used just above.
                _curRow.SetDifficultyAndScore(difficulity, level, score, color, true);
                // The story panel gets true as its lock flag, in line with the detail row just
                // above.
                _musicPanelForStory.ChangeDifficulity(difficulity, level, color, clearTypeSprite, true);
                return;
            }
            
            // Free mode uses the real lock state. The panels below get only the level, the color,
            // the clear sprite and the lock flag, not the score.
            _curRow.SetDifficultyAndScore(difficulity, level, score, color, isUnlocked);
            //フリースタイルの時
            for (var i = 0; i < _musicPanels.Count; i++)
            {
                // Same wrap as UpdateRow, so each panel i gets the song at _index + i -
                // _centerIndex and the two methods agree on which song sits in each slot.
                var offset = i - _centerIndex;
                var rowIndex = (_index + offset + _musicMemos.Count) % _musicMemos.Count;

                if (rowIndex < 0)
                {
                    rowIndex = 0;
                }
                // level and color are reused from the focused song's calculation and overwritten
                // per panel. The score and rank are not recomputed for the other panels.
                var rowClearType = MusicClearType.NoPlay;
                var rowResult = _saveManager.Current.GetResult(_musicMemos[rowIndex]);
                // Each panel's own lock state is passed on, so locked neighbours keep their locked
                // look after a difficulty change.
                var rowIsUnlocked = _saveManager.Current.IsUnlocked(_musicMemos[rowIndex]);
                switch (difficulity)
                {
                    case DifficultyType.Easy:
                        rowClearType = rowResult.Easy.ClearType;
                        level = _musicMemos[rowIndex].EasyDifficulity;
                        color = _colorEasy;
                        break;
                    case DifficultyType.Normal:
                        rowClearType = rowResult.Normal.ClearType;
                        level = _musicMemos[rowIndex].NormalDifficulity;
                        color = _colorNormal;
                        break;
                    case DifficultyType.Hard:
                        rowClearType = rowResult.Hard.ClearType;
                        level = _musicMemos[rowIndex].HardDifficulity;
                        color = _colorHard;
                        break;
                    case DifficultyType.VeryHard:
                        rowClearType = rowResult.VeryHard.ClearType;
                        level = _musicMemos[rowIndex].VeryHardDifficulity;
                        color = _colorVeryHard;
                        break;
                }

                switch (rowClearType)
                {
                    case MusicClearType.NoPlay:
                        clearTypeSprite = _clearImage_NoPlay;
                        break;
                    case MusicClearType.Failed:
                        clearTypeSprite = _clearImage_Failed;
                        break;
                    case MusicClearType.Clear:
                        clearTypeSprite = _clearImage_Clear;
                        break;
                    case MusicClearType.FullCombo:
                        clearTypeSprite = _clearImage_Full;
                        break;
                    case MusicClearType.Perfect:
                        clearTypeSprite = _clearImage_Perfect;
                        break;
                }
                // Unlike SetMusic in UpdateRow, this call gets no centre flag.
                _musicPanels[i].ChangeDifficulity(difficulity, level, color, clearTypeSprite, rowIsUnlocked);
            }
        }
    }
}
