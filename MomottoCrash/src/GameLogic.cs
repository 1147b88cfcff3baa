/*
 * Runs one play of a rhythm chart, from loading to saving the result. PrepareAsync reads the saved
 * timing offset, picks the gauge values for the current difficulty, loads the chart into the notes
 * helper and loads both audio clips; it must finish before StartAsync. StartAsync sets up combo
 * and beat-event subscriptions that end when its token is cancelled, then starts playback; beat
 * events drive subtitles, story-mode character changes and the end of the song. UpdateLogic does
 * nothing until the beat controller reports initialization; after that, each call judges input
 * against note timings, misses notes that have passed, tracks a held cat note and updates the
 * score, combo and gauge reactive properties. OnMusicEnd turns the final counters into a rank,
 * clear type and affinity points, writes them to the result and play holders and to the save, and
 * then signals game end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using MomottoCrash.Result;
using MomottoCrash.Sound;
using MornBeat;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    /// <summary>
    ///     ゲーム内ロジック担当
    /// </summary>
    public sealed class GameLogic
    {
        [Inject] private CharacterAffinityPointConfig _characterAffinityPointConfig;
        [Inject] private CommonSeSource _sound;
        [Inject] private CutInController _cutInController;
        [Inject] private FaceController _faceController;
        [Inject] private FirebaseService _firebaseService;


        // ゲーム関連
        [Inject] private GameInputCalculator _input;
        [Inject] private GameLifetimeScope.NoteConverter _noteConverter;
        [Inject] private GameService _gameService;
        [Inject] private GameSettings _gameSettings;
        [Inject] private GirlController _girlController;
        [Inject] private MornBeatControllerMono _beatController;
        [Inject] private NoteObjectPool _noteObjectPool;
        [Inject] private OnePlaySaveHolder _onePlayHolder;
        [Inject] private ResultHolder _resultHolder;
        [Inject] private SaveManager _saveManager;
        [Inject] private GameLogicNotesHelper _noteHelper;

        /// <summary>
        /// Leftover soul objects shown for missed notes, with A for press notes and B for kick
        /// notes. RemoveRemain clears both lists together whenever a note or cat hold is hit.
        /// </summary>
        private readonly List<NoteObject> _remainSoulA = new();
        private readonly List<NoteObject> _remainSoulB = new();
        /// <summary>
        /// Score, combo and gauge are reactive, so observers receive each change. AddGauge keeps
        /// the gauge within 0..GaugeMaxValue.
        /// </summary>
        private readonly ReactiveProperty<int> _scoreRp = new(0);
        private readonly ReactiveProperty<int> _comboRp = new(0);
        private readonly ReactiveProperty<int> _gaugeRp = new(0);
        public IObservable<int> OnScoreChanged => _scoreRp;
        public IObservable<int> OnComboChanged => _comboRp;
        public IObservable<int> OnGaugeChanged => _gaugeRp;
        private readonly Subject<Unit> _gameEnd = new();
        private readonly Subject<Unit> _gamePause = new();
        private readonly Subject<(string text, float duration)> _showSubtitle = new();
        public IObservable<Unit> OnGameEnd => _gameEnd;
        public IObservable<Unit> OnGamePause => _gamePause;
        public IObservable<(string text, float duration)> OnShowSubtitle => _showSubtitle;
        public int GaugeMaxValue { get; private set; }
        /// <summary>
        /// Set by the beat controller's initialize event. Until then UpdateLogic returns at once,
        /// so no note is judged before that event fires.
        /// </summary>
        private bool _beatInitialized;


        /// <summary>
        /// Highest combo of this play, raised by a subscription in StartAsync and written to the
        /// results at song end.
        /// </summary>
        private int _maxCombo;
        /// <summary>
        /// When true, each matched beat type is passed to the input calculator's OnBeat before the
        /// rest of the beat handling runs.
        /// </summary>
        public bool DebugAutoPlayMode;
        /// <summary>
        /// The clear border is compared against the gauge as a percentage, not the raw gauge value.
        /// The three judgment values are what AddGauge adds for each hit or miss.
        /// </summary>
        private int _gaugeClearBorder;
        private int _gaugePerfectValue;
        private int _gaugeGoodValue;
        private int _gaugeBadValue;

        /// <summary>
        /// Read from the save on each PrepareAsync and added to the music time in UpdateLogic.
        /// </summary>
        private float _timingOffset;
        /// <summary>
        /// Counts the Serif beats seen so far and selects which subtitle line to look up.
        /// </summary>
        private int _serifIndex;
        /// <summary>
        /// The cat note being held after a successful press. While it is set, a new press or kick
        /// start returns early from UpdateLogic, and ReleaseCatNotes checks the hold on each call.
        /// </summary>
        private CatNotes _cachedCat;

        /// <summary>
        /// Must complete before StartAsync, because the gauge values and notes helper set up here
        /// are read during play. A difficulty outside the four cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public async UniTask PrepareAsync(TextAsset score)
        {
            _timingOffset = _saveManager.Current.TimingOffset;
            _serifIndex = 0;

            // /////////////////////////////////////////////////////////////////////////
            // ゲージ設定
            // /////////////////////////////////////////////////////////////////////////
            GaugeMaxValue = _gameSettings.GaugeMaxValue;
            switch (_gameService.Difficulty)
            {
                case DifficultyType.Easy:
                    _gaugeClearBorder = _gameSettings.GaugeEasy.ClearBorder;
                    _gaugePerfectValue = _gameSettings.GaugeEasy.Perfect;
                    _gaugeGoodValue = _gameSettings.GaugeEasy.Good;
                    _gaugeBadValue = _gameSettings.GaugeEasy.Bad;
                    break;
                case DifficultyType.Normal:
                    _gaugeClearBorder = _gameSettings.GaugeNormal.ClearBorder;
                    _gaugePerfectValue = _gameSettings.GaugeNormal.Perfect;
                    _gaugeGoodValue = _gameSettings.GaugeNormal.Good;
                    _gaugeBadValue = _gameSettings.GaugeNormal.Bad;
                    break;
                case DifficultyType.Hard:
                    _gaugeClearBorder = _gameSettings.GaugeHard.ClearBorder;
                    _gaugePerfectValue = _gameSettings.GaugeHard.Perfect;
                    _gaugeGoodValue = _gameSettings.GaugeHard.Good;
                    _gaugeBadValue = _gameSettings.GaugeHard.Bad;
                    break;
                case DifficultyType.VeryHard:
                    _gaugeClearBorder = _gameSettings.GaugeVeryHard.ClearBorder;
                    _gaugePerfectValue = _gameSettings.GaugeVeryHard.Perfect;
                    _gaugeGoodValue = _gameSettings.GaugeVeryHard.Good;
                    _gaugeBadValue = _gameSettings.GaugeVeryHard.Bad;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _maxCombo = 0;

            // The helper matches beat ticks, supplies the notes checked in UpdateLogic and
            // provides the counts and score maximum used at song end.
            _noteHelper.Initialize(score);

            // The intro and main clips load concurrently, and this method returns only after both
            // are done.
            var tasks = new List<UniTask>
            {
                MornBeatUtil.LoadAsync(_gameService.BeatMemo.IntroClip),
                MornBeatUtil.LoadAsync(_gameService.BeatMemo.Clip)
            };

            await UniTask.WhenAll(tasks);
        }

        public async UniTask StartAsync(CancellationToken ct)
        {
            // Combo counts that trigger the combo voice and cut-in, in addition to every multiple
            // of the milestone interval.
            int[] milestoneList = { GameConstants.COMBO_MILESTONE_FIRST };

            // AddTo(ct) ties each subscription here to the token, so it ends when the token is
            // cancelled. The filter keeps _maxCombo at its peak and ignores drops back to 0.
            _comboRp.Where(x => x > _maxCombo).Subscribe(x => { _maxCombo = x; }).AddTo(ct);

            // With an interval of 10, for example, combos 10, 20 and 30 fire, as does the first
            // milestone value. The x > 0 check is needed because 0 % interval is 0, so a combo
            // reset would fire otherwise.
            _comboRp.Where(x => x > 0 && (milestoneList.Contains(x) || x % GameConstants.COMBO_MILESTONE_INTERVAL == 0)).Subscribe(_ =>
            {
                _faceController.PlayComboVoice(_comboRp.Value);
                _cutInController.Show5Combo();
            }).AddTo(ct);

            _beatController.PlayModule.OnInitializeBeat.Subscribe(_ => { _beatInitialized = true; }).AddTo(ct);
            // Each tick is looked up in the chart. One beat can carry several flags, and each flag
            // below is handled independently, in this order.
            _beatController.PlayModule.OnBeat.Subscribe(x =>
            {
                // 対応したビートじゃないなら無視
                if (!_noteHelper.TryMatch(x.CurrentTick, out BeatType beatType)) return;

                // 自動操作モードならデータ変更
                if (DebugAutoPlayMode)
                {
                    _input.OnBeat(beatType);
                }
                
                // セリフ
                if (beatType.HasFlagNoBoxing(BeatType.Serif) && _onePlayHolder.IsStoryMode)
                {
                    string currentLanguage = _saveManager.Current.Language;
                    if (_gameService.Music.TryGetSerif(_serifIndex, currentLanguage, out string serifStr,
                            out float duration))
                    {
                        _showSubtitle.OnNext((serifStr, duration));
                    }

                    // The index advances even when no line is found for the current language, so
                    // later Serif beats stay paired with their own lines.
                    _serifIndex++;
                }

                //キャラクター交代
                if (beatType.HasFlagNoBoxing(BeatType.DestroyChange) && _onePlayHolder.IsStoryMode)
                {
                    // Characters advance in the order Daia, Hikaru, Seika, Daia.
                    if (_gameService.CurrentCharacter == CharacterType.Daia)
                        _gameService.ChangeCharacter(CharacterType.Hikaru);
                    else if (_gameService.CurrentCharacter == CharacterType.Hikaru)
                        _gameService.ChangeCharacter(CharacterType.Seika);
                    else if (_gameService.CurrentCharacter == CharacterType.Seika)
                        _gameService.ChangeCharacter(CharacterType.Daia);
                }

                //曲の終わり
                if (beatType.HasFlagNoBoxing(BeatType.End))
                {
                    // Results are saved and OnGameEnd fires from inside this beat handler, on the
                    // End beat itself.
                    OnMusicEnd();
                }
            }).AddTo(ct);

            // 再生開始
            await _beatController.StartAsync(new MornBeatStartInfo { BeatMemo = _gameService.BeatMemo, Ct = ct });
        }

        /// <summary>
        /// A tutorial in story mode skips the results, the rank and the save, and only signals the
        /// end.
        /// </summary>
        public void OnMusicEnd()
        {
            //チュートリアル
            if (_gameService.Music.isTutorial && _onePlayHolder.IsStoryMode)
            {
                _gameEnd.OnNext(Unit.Default);
                return;
            }

            // スコアを％に変換
            var scorePercent = _scoreRp.Value * 100 / _noteHelper.MaxScore;

            // リザルト反映
            _resultHolder.SetResult(ResultType.Perfect, _noteHelper.PerfectCount);
            _resultHolder.SetResult(ResultType.Good, _noteHelper.GoodCount);
            _resultHolder.SetResult(ResultType.Bad, _noteHelper.BadCount);
            _resultHolder.SetResult(ResultType.Miss, _noteHelper.MissCount);
            _resultHolder.SetResult(ResultType.MaxCombo, _maxCombo);
            _resultHolder.SetResult(ResultType.Score, _scoreRp.Value);
            _resultHolder.SetResult(ResultType.Rate, scorePercent);

            // 記録更新
            var music = _gameService.Music;
            // save is the stored record for this music before this play; newSave is the record
            // updated by ApplyResult and then registered.
            var save = _saveManager.Current.GetResult(music);
            var newSave = save.MakeCopy();

            // Affinity points start at the play value and gain bonuses below for a first clear, a
            // clear, a full combo and a perfect.
            var completeAddPoint = _characterAffinityPointConfig.ValuePlay;

            // scorePercent is an integer division of score times 100 by MaxScore, so it truncates:
            // 9,890 of 10,000 gives 98 and rank MM, not MMM. The arms are checked from the top, so
            // 99 and above is MMM and anything below 55 is D.
            _onePlayHolder.LatestMusicRank = scorePercent switch
            {
                >= 99 => MusicRank.MMM,
                >= 95 => MusicRank.MM,
                >= 90 => MusicRank.M,
                >= 80 => MusicRank.A,
                >= 70 => MusicRank.B,
                >= 55 => MusicRank.C,
                _ => MusicRank.D
            };
            // Float percentage of the gauge: 70 of a maximum of 100 gives 70. This value and the
            // rank must be set before ApplyResult, which reads both.
            _onePlayHolder.LatestGaugePercent = (float)_gaugeRp.Value / GaugeMaxValue * 100;

            // Only the record for the current difficulty is updated.
            switch (_gameService.Difficulty)
            {
                case DifficultyType.Easy:
                    ApplyResult(DifficultyType.Easy, save.Easy, newSave.Easy, ref completeAddPoint);
                    break;
                case DifficultyType.Normal:
                    ApplyResult(DifficultyType.Normal, save.Normal, newSave.Normal, ref completeAddPoint);
                    break;
                case DifficultyType.Hard:
                    ApplyResult(DifficultyType.Hard, save.Hard, newSave.Hard, ref completeAddPoint);
                    break;
                case DifficultyType.VeryHard:
                    ApplyResult(DifficultyType.VeryHard, save.VeryHard, newSave.VeryHard, ref completeAddPoint);
                    break;
                default: throw new ArgumentOutOfRangeException();
            }

            // Each later check overwrites clearType: first Clear or Failed from the gauge, then
            // FullCombo, then Perfect. A run that passes several checks ends with the last one and
            // collects each bonus it passed.
            MusicClearType clearType;

            //クリア判定はゲージが一定超えかどうかで
            if (_onePlayHolder.LatestGaugePercent >= _gaugeClearBorder)
            {
                completeAddPoint += _characterAffinityPointConfig.ValueCleared;
                clearType = MusicClearType.Clear;
                Debug.Log("クリア");
            }
            else
            {
                clearType = MusicClearType.Failed;
                Debug.Log("クリア失敗");
            }

            //フルコンボかどうかはMissオブジェクトが生成されてたらだめ
            if (_noteHelper.IsFullCombo())
            {
                completeAddPoint += _characterAffinityPointConfig.ValueFullCombo;
                clearType = MusicClearType.FullCombo;
                Debug.Log("フルコンボ");

                // The full-combo voice is skipped for a perfect full combo, because the perfect
                // voice plays in the next block instead.
                if (_noteHelper.IsPerfectFullCombo() == false)
                {
                    _faceController.PlayFullComboVoice();
                }
            }

            //判定で全部Perfectフルコンボの判定
            if (_noteHelper.IsPerfectFullCombo())
            {
                completeAddPoint += _characterAffinityPointConfig.ValuePerfectCombo;
                clearType = MusicClearType.Perfect;
                Debug.Log("パーフェクトフルコンボ");

                _faceController.PlayPerfectFullComboVoice();
            }

            // These values describe this play only; the clear type kept in the save is decided
            // separately in ApplyResult.
            _onePlayHolder.LatestAddCharacterAffinityPoint = completeAddPoint;

            _onePlayHolder.LatestMusicClearType = clearType;

            // The map step is cleared in story mode when the run is not Failed, or when the debug
            // skip flag is set.
            if (_onePlayHolder.IsStoryMode)
            {
                // ストーリーモードはクリアフラグを立てる
                if (clearType != MusicClearType.Failed || _onePlayHolder.DebugForceResultSkip)
                {
                    _onePlayHolder.MapClearFlag = true;
                    _saveManager.Current.MapData.ClearStep(_onePlayHolder.CurrentMapStep, _onePlayHolder.CurrentMapIndex);
                }
                else
                {
                    _onePlayHolder.MapClearFlag = false;
                }
            }

            // Play data is sent with the updated record before that record is registered and
            // saved.
            var characterAffinity = _saveManager.Current.GetCharacterAffinity(_gameService.CurrentCharacter.ToString());
            _firebaseService.SendPlayData(_gameService.CurrentCharacter, characterAffinity, _gameService.Difficulty,
                newSave, _noteHelper.MaxScore, scorePercent, _onePlayHolder.IsStoryMode);
            // Registering, unlocking and saving all happen before game end is signaled.
            _saveManager.Current.RegisterResult(newSave);
            _saveManager.Current.Unlock(music);
            _saveManager.Save();

            _gameEnd.OnNext(Unit.Default);
        }

        /// <summary>
        /// Order on each call: get the judged time, handle press and kick edges, judge the pressed
        /// notes, miss passed notes, check the held cat, then report a pause.
        /// </summary>
        public void UpdateLogic(CancellationToken ct)
        {
            if (!_beatInitialized) return;

            // For example, music at 12.30 s with an offset of -0.05 judges notes against 12.25 s.
            var time = (float)_beatController.PlayModule.MusicPlayingTime + _timingOffset;
            // 各ノートの時間を更新
            _noteHelper.UpdateNotes(time);
            // 入力処理
            if (_input.PressStart)
            {
                // While a cat is held, a press start returns from the whole call, so the judging,
                // passed-note, cat and pause steps below do not run on this call.
                if (_cachedCat != null) return;
                _girlController.Press();
            }

            if (_input.PressEnd)
            {
                _girlController.Release();
            }

            if (_input.KickStart)
            {
                if (_cachedCat != null) return;
                _girlController.Kick();
            }

            if (_input.KickEnd)
            {
                _girlController.KickRelease();
            }

            // Normal notes are judged first. The cat note is tried only when no normal note was
            // within the Bad window, and one Miss is applied even if both report a miss.
            if (_input.PressStart || _input.KickStart)
            {
                var isCatMiss = false;
                OnPressNotes(_input.PressStart, _input.KickStart, time, ct, out var isNoteMiss, out var anyPressed);
                if (!anyPressed) OnPressCatNotes(_input.KickStart, time, ct, out isCatMiss);
                if (isNoteMiss || isCatMiss) Miss();
            }

            // ノーツ破壊チェック
            CheckNotesAutoDestroy(time, ct);
            // 猫ノーツ チェック
            ReleaseCatNotes(time, ct);

            // 一時停止
            if (_input.PausePressed)
            {
                _gamePause.OnNext(Unit.Default);
            }
        }

        /// <summary>
        ///     Miss情報
        /// </summary>
        private void Miss()
        {
            // A miss resets the combo and applies the Bad gauge value, the same value a Bad hit
            // adds.
            _comboRp.Value = 0;
            AddGauge(_gaugeBadValue);
            _faceController.SetTiming(TimingType.Miss, TimingUIType.None);
            _cutInController.Miss(out var isGameOver);
            _faceController.PlayMissVoice();
        }

        /// <summary>
        /// The lambda cannot assign out parameters, so it writes locals that are copied out after
        /// the scan.
        /// </summary>
        private void OnPressNotes(bool pressNow, bool kickNow, float time, CancellationToken ct, out bool isMiss,
            out bool anyPressed)
        {
            var isMissTmp = false;
            var anyPressedTmp = false;
            _noteHelper.CheckNormalNotes(note =>
            {
                var dif = note.DifTime(time);
                // The first note offered is outside the Bad window, so this input judges nothing
                // and does not count as a miss.
                if (Mathf.Abs(dif) >= Const.BadDif)
                {
                    isMissTmp = false;
                    return GameLogicNotesHelper.CheckState.End;
                }

                // A note is in range, which stops UpdateLogic from also trying a cat note. A press
                // note needs press and a kick note needs kick, and pressing both satisfies either.
                // With the wrong button, the note is removed as a miss and leaves a remain soul.
                anyPressedTmp = true;

                // 判定範囲に入っているので、入力チェック
                if (!(note.NoteType == NoteType.PressNote ? pressNow : kickNow))
                {
                    note.ValidInput(ct).Forget();
                    isMissTmp = true;
                    AddRemain(note.NoteType);
                    return GameLogicNotesHelper.CheckState.RemoveAndEnd;
                }

                // 判定
                TimingType timingType;
                // |dif| below PerfectDif is Perfect, below GoodDif is Good, and otherwise Bad up
                // to BadDif. A Bad still counts as a hit and raises the combo.
                if (Mathf.Abs(dif) < Const.PerfectDif) timingType = TimingType.Perfect;
                else if (Mathf.Abs(dif) < Const.GoodDif) timingType = TimingType.Good;
                else
                {
                    timingType = TimingType.Bad;
                    _cutInController.Miss(out var isGameOver);
                }

                _faceController.SetTiming(timingType, TimingUIType.Notes);
                note.Press(timingType, ct).Forget();
                _comboRp.Value++;
                _scoreRp.Value += timingType switch
                {
                    TimingType.Perfect => Const.PerfectScore,
                    TimingType.Good => Const.GoodScore,
                    TimingType.Bad => Const.BadScore,
                    _ => 0
                };

                // The gauge change depends on the judgment; a Bad hit uses the same value as a
                // Miss.
                var gaugeValue = timingType switch
                {
                    TimingType.Perfect => _gaugePerfectValue,
                    TimingType.Good => _gaugeGoodValue,
                    TimingType.Bad => _gaugeBadValue,
                    _ => _gaugeBadValue
                };
                AddGauge(gaugeValue);
                // A successful hit crashes every remain soul of both kinds.
                RemoveRemain(ct);
                isMissTmp = false;
                return GameLogicNotesHelper.CheckState.RemoveAndEnd;
            });
            isMiss = isMissTmp;
            anyPressed = anyPressedTmp;
        }

        /// <summary>
        /// Called only when no normal note was in range. A kick inside the cat's window is a miss,
        /// while a press alone starts the hold.
        /// </summary>
        private void OnPressCatNotes(bool kickNow, float time, CancellationToken ct, out bool isMiss)
        {
            var isMissTmp = false;
            _noteHelper.CheckCatNotes(cat =>
            {
                var dif = cat.DifTime(time);
                if (Mathf.Abs(dif) >= Const.BadDif)
                {
                    isMissTmp = false;
                    return GameLogicNotesHelper.CheckState.End;
                }

                if (kickNow) // キックを押したのでミス
                {
                    // The cat is removed with the NG sound, and the caller then applies Miss.
                    _sound.Play(_gameSettings.CatNg);
                    cat.ValidInput(ct).Forget();
                    isMissTmp = true;
                    return GameLogicNotesHelper.CheckState.RemoveAndEnd;
                }

                isMissTmp = false;

                _cutInController.ShowNeko();
                _faceController.PlayNekoVoice();
                // From here the cat stays held until ReleaseCatNotes sees its end time or finds
                // the press let go.
                _cachedCat = cat;
                _faceController.SetTiming(TimingType.Perfect, TimingUIType.NekoStart); // Nekoとして表示しない
                _cachedCat.Sit();
                _girlController.Cat();
                Debug.Log("猫スタート");

                return GameLogicNotesHelper.CheckState.RemoveAndEnd;
            });
            isMiss = isMissTmp;
        }

        /// <summary>
        ///     ミス破壊ノーツ等チェック
        /// </summary>
        private void CheckNotesAutoDestroy(float time, CancellationToken ct)
        {
            // Notes are scanned in order. A note more than BadDif ahead ends the scan, and each
            // note more than BadDif behind is missed and removed, so several notes can miss on one
            // call.
            _noteHelper.CheckNormalNotes(note =>
            {
                var dif = note.DifTime(time);
                if (Const.BadDif < dif) return GameLogicNotesHelper.CheckState.End;
                // もしもミスなら
                if (Mathf.Abs(dif) >= Const.BadDif && dif < 0)
                {
                    Miss();
                    note.PassedMiss(ct).Forget();
                    AddRemain(note.NoteType);
                    return GameLogicNotesHelper.CheckState.RemoveAndNext;
                }

                return GameLogicNotesHelper.CheckState.Next;
            });
            // Passed cat notes miss the same way but leave no remain soul.
            _noteHelper.CheckCatNotes(cat =>
            {
                var dif = cat.DifTime(time);
                if (Const.BadDif < dif) return GameLogicNotesHelper.CheckState.End;
                // もしもミスなら
                if (Mathf.Abs(dif) >= Const.BadDif && dif < 0)
                {
                    Miss();
                    _sound.Play(_gameSettings.CatNg);
                    cat.PassedMiss(ct).Forget();
                    return GameLogicNotesHelper.CheckState.RemoveAndNext;
                }

                return GameLogicNotesHelper.CheckState.Next;
            });
        }

        /// <summary>
        ///     猫ノーツ終わったかチェック
        /// </summary>
        private void ReleaseCatNotes(float time, CancellationToken ct)
        {
            // 持ってるなら終わってるかどうかチェック処理
            if (_cachedCat == null) return;

            // The hold reached the cat's end time. It scores like a Perfect and raises the combo,
            // but the gauge gets a fixed 1 rather than the difficulty's Perfect value.
            if (_cachedCat.EndTime <= time)
            {
                // Characters other than these three play no OK sound.
                switch (_gameService.CurrentCharacter)
                {
                    case CharacterType.Daia:
                        _sound.Play(_gameSettings.CatOk_Daia);
                        break;
                    case CharacterType.Hikaru:
                        _sound.Play(_gameSettings.CatOk_Hikaru);
                        break;
                    case CharacterType.Seika:
                        _sound.Play(_gameSettings.CatOk_Seika);
                        break;
                }

                _faceController.SetTiming(TimingType.Perfect, TimingUIType.NekoEnd); // Nekoとして表示しない
                _cachedCat.Press(TimingType.Perfect, ct).Forget(); // Perfectの猫としてたべた
                _cachedCat = null;
                _cutInController.Hide();
                _scoreRp.Value += Const.PerfectScore;
                _comboRp.Value++;
                AddGauge(1); // 猫終了はゲージ+1
                RemoveRemain(ct);
                _girlController.Release();
                return;
            }

            // Neither a new press nor a held press on this call before the end time, so the hold
            // fails as a Miss.
            if (!_input.PressStart && !_input.Pressing)
            {
                _sound.Play(_gameSettings.CatNg);
                _cachedCat.ValidInput(ct).Forget();
                _cachedCat = null;
                Miss();
            }
        }

        /// <summary>
        /// The clamp runs after adding: with a maximum of 100, 98 + 5 gives 100, and any result
        /// below 0 becomes 0.
        /// </summary>
        private void AddGauge(int value)
        {
            _gaugeRp.Value += value;
            _gaugeRp.Value = Mathf.Clamp(_gaugeRp.Value, 0, GaugeMaxValue);
        }

        /// <summary>
        ///     余りノーツ追加
        /// </summary>
        private void AddRemain(NoteType noteType)
        {
            // Only press and kick notes leave remain souls, and each kind stops adding once its
            // list reaches MAX_REMAIN_SOULS.
            if (noteType != NoteType.PressNote && noteType != NoteType.KickNote) return;

            var list = noteType == NoteType.PressNote ? _remainSoulA : _remainSoulB;
            if (list.Count >= GameConstants.MAX_REMAIN_SOULS) return;

            var remainObj = noteType == NoteType.PressNote
                ? _noteObjectPool.RentSoulARemain()
                : _noteObjectPool.RentSoulBRemain();

            // Tries up to 10 positions from the converter and takes the first that is farther than
            // the threshold from every remain soul of both kinds. If none of them qualifies, the
            // soul is placed at Vector3.zero.
            var target = Vector3.zero;
            for (var i = 0; i < 10; i++)
            {
                var checkPos = _noteConverter.GetRemainPosition();
                var isFarEnough = new Func<NoteObject, bool>(x =>
                    Vector3.Distance(x.transform.localPosition, checkPos) > GameConstants.REMAIN_SOUL_DISTANCE_THRESHOLD);
                if (_remainSoulA.All(isFarEnough) && _remainSoulB.All(isFarEnough))
                {
                    target = checkPos;
                    break;
                }
            }

            remainObj.Remain(target);
            list.Add(remainObj);
        }

        /// <summary>
        ///     余りノーツを削除
        /// </summary>
        private void RemoveRemain(CancellationToken cancellationToken)
        {
            // Crash animations run without being awaited. The lists are cleared at once, and each
            // object returns to its pool only after its own crash finishes.
            foreach (var remainSoulA in _remainSoulA)
            {
                RemoveRemainAsync(BeatType.NoteA, remainSoulA, cancellationToken).Forget();
            }

            foreach (var remainSoulB in _remainSoulB)
            {
                RemoveRemainAsync(BeatType.NoteB, remainSoulB, cancellationToken).Forget();
            }

            _remainSoulA.Clear();
            _remainSoulB.Clear();
        }

        private async UniTask RemoveRemainAsync(BeatType beatType, NoteObject note, CancellationToken cancellationToken)
        {
            // Only NoteA and NoteB map to pools; any other beat type returns without crashing or
            // returning the object. NoteA goes back to the pool that press-note remains are rented
            // from.
            if (beatType != BeatType.NoteA && beatType != BeatType.NoteB)
            {
                return;
            }

            await note.CrashAsync(cancellationToken);
            if (beatType == BeatType.NoteA)
            {
                _noteObjectPool.ReturnSoulARemain(note);
            }
            else
            {
                _noteObjectPool.ReturnSoulBRemain(note);
            }
        }

        /// <summary>
        /// pre is the stored record and newResultSingle is the one being written. The play count
        /// rises by one on every call.
        /// </summary>
        private void ApplyResult(DifficultyType difficulty, SaveMusicResult.ResultStatus pre,
            SaveMusicResult.ResultStatus newResultSingle, ref int point)
        {
            //プレイ回数を＋１
            newResultSingle.PlayCount++;

            //今回プレイ分のクリアタイプ
            //決定の前にすでに初めて以上にクリアしているかどうか
            if (pre.ClearType != MusicClearType.Perfect)
            {
                // A stored Perfect is left as it is. NoPlay or Failed becomes Clear or Failed from
                // the gauge, with the first-clear bonus on a clear. A stored Clear or FullCombo
                // skips this step and can only be raised by the two checks below.
                if (pre.ClearType == MusicClearType.NoPlay || pre.ClearType == MusicClearType.Failed)
                {
                    if (_onePlayHolder.LatestGaugePercent >= _gaugeClearBorder)
                    {
                        newResultSingle.ClearType = MusicClearType.Clear;
                        point += _characterAffinityPointConfig.ValueFirstClearedThisDifficulty;
                        Debug.Log($"{difficulty} 初回クリア");
                    }
                    else
                    {
                        newResultSingle.ClearType = MusicClearType.Failed;
                    }
                }


                //フルコンボかどうかはMissオブジェクトが生成されてたらだめ
                if (_noteHelper.IsFullCombo())
                {
                    newResultSingle.ClearType = MusicClearType.FullCombo;
                }

                //判定で全部Perfectフルコンボの判定
                if (_noteHelper.IsPerfectFullCombo())
                {
                    newResultSingle.ClearType = MusicClearType.Perfect;
                }
            }

            //記録更新判定
            if (pre.Score < _scoreRp.Value)
            {
                // Only a strictly higher score replaces the stored score and rank. For example,
                // stored 700 and now 820 sets UpdateRecordScore to 120, while an equal score keeps
                // the record and sets 0.
                newResultSingle.Score = _scoreRp.Value;
                newResultSingle.LatestRank = _onePlayHolder.LatestMusicRank;

                //スコア記録を更新していたら,どのくらい更新したか
                var updateScore = _scoreRp.Value - pre.Score;
                _onePlayHolder.UpdateRecordScore = updateScore;
            }
            else
            {
                _onePlayHolder.UpdateRecordScore = 0;
            }
        }
    }
}
