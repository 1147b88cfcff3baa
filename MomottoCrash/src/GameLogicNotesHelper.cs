/*
 * Builds the note lists for a song from a beat score, then moves them and runs hit checks on them
 * each frame. Initialize reads the score dictionary keyed by tick and caches every entry for
 * TryMatch. It turns note entries into Notes or CatNotes, placed in time through the GameService
 * beat memo; in story mode, marker flags switch the character and stop note creation between pause
 * and resume markers. The master lists keep every note for counts and combo checks. The check
 * lists start as copies and shrink as the check callbacks ask for removal. Initialize clears all
 * state first, so it can be run again for a new score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MomottoCrash.Sound;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public sealed class GameLogicNotesHelper : MonoBehaviour
    {
        [Inject] MomottoBeatConverter _momottoBeatConverter;
        [Inject] GameService _gameService;
        [Inject] OnePlaySaveHolder _saveHolder;
        [Inject] GameSettings _gameSettings;
        [Inject] SaveManager _saveManager;
        [Inject] NoteObjectPool _noteObjectPool;
        [Inject] GameLifetimeScope.NoteConverter _noteConverter;

        private readonly List<Notes> _notesList = new();
        private readonly List<Notes> _checkNotesList = new();
        private readonly List<CatNotes> _catNotesList = new();
        private readonly List<CatNotes> _checkCatNotesList = new();

        /// <summary>
        /// These counts read the master lists, so they include notes already removed from the check
        /// lists, and each read scans both lists.
        /// </summary>
        public int PerfectCount => _notesList.Count(n => n.Timing == TimingType.Perfect) +
                                   _catNotesList.Count(n => n.Timing == TimingType.Perfect);

        public int GoodCount => _notesList.Count(n => n.Timing == TimingType.Good) +
                                _catNotesList.Count(n => n.Timing == TimingType.Good);

        public int BadCount => _notesList.Count(n => n.Timing == TimingType.Bad) +
                               _catNotesList.Count(n => n.Timing == TimingType.Bad);

        public int MissCount => _notesList.Count(n => n.Timing == TimingType.Miss) +
                                _catNotesList.Count(n => n.Timing == TimingType.Miss);

        /// <summary>
        /// For example, 100 normal notes and 10 cat notes give 110 times PerfectScore.
        /// </summary>
        public int MaxScore => (_notesList.Count + _catNotesList.Count) * Const.PerfectScore;

        /// <summary>
        /// ティックのキャッシュ
        /// </summary>
        private readonly Dictionary<int, MornBeat.MornBeatAction<BeatType>> _cachedDictionary = new();

        public void Initialize(TextAsset score)
        {
            _notesList.Clear();
            _catNotesList.Clear();
            _checkNotesList.Clear();
            _checkCatNotesList.Clear();
            //キャッシュクリア
            _cachedDictionary.Clear();

            var dictionary = _momottoBeatConverter.GetDictionary<BeatType>(score);
            // This local copy changes only inside this loop, so the character that each note gets
            // here does not update GameService.
            var characterType = _gameService.CurrentCharacter;
            var isShuffle = false;
            // The character and pause state carry over from one entry to the next, so they follow
            // the order in which the dictionary yields its entries.
            foreach (var kvp in dictionary)
            {
                //キャッシュに入れておく
                _cachedDictionary.Add(kvp.Key, kvp.Value);

                //ストーリーモードならシャッフルフラグのものを生成する
                if (_saveHolder.IsStoryMode)
                {
                    //キャラクターチェンジ
                    if (kvp.Value.BeatActionType.HasFlagNoBoxing(BeatType.DestroyChange))
                    {
                        //キャラチェン
                        characterType = characterType switch
                        {
                            CharacterType.Daia => CharacterType.Hikaru,
                            CharacterType.Hikaru => CharacterType.Seika,
                            _ => CharacterType.Daia
                        };
                    }

                    //シャッフルのフラグが立っていたら、いったん終了
                    if (kvp.Value.BeatActionType.HasFlagNoBoxing(BeatType.NotePause))
                    {
                        isShuffle = true;
                    }

                    //シャッフルのフラグが立ってたらもとに戻す
                    if (kvp.Value.BeatActionType.HasFlagNoBoxing(BeatType.NoteResume))
                    {
                        // Resume is checked after pause, so an entry with both flags ends up not
                        // paused, and a resume entry can itself produce a note.
                        isShuffle = false;
                    }
                }

                // シャッフルフラグがオンならノーツは作らない
                if (isShuffle)
                {
                    // Outside story mode this flag stays false, so only the note check below
                    // filters entries.
                    continue;
                }

                // ノーツじゃなかったらスキップ
                if (!kvp.Value.BeatActionType.IsNotes())
                {
                    // Non-note entries are still cached above, so TryMatch can find them.
                    continue;
                }

                var beatAction = kvp.Value;
                var time = _gameService.BeatMemo.GetBeatTiming(kvp.Key);

                //キャットノーツなら、CatEndを探す
                if (beatAction.BeatActionType.HasFlag(BeatType.Cat))
                {
                    //ここから3小節以内に存在する
                    var catEndKey = 0;
                    var isFindCatEnd = false;
                    // Offsets 0 to 95 are searched, and offset 0 lets an entry that is both Cat
                    // and CatEnd end at its own tick; for example, Cat at tick 200 with CatEnd at
                    // 250 ends at 250, while a CatEnd at 296 is not found.
                    for (var i = 0; i < 96; i++)
                    {
                        // The first CatEnd found ends the note, even if more follow.
                        if (dictionary.TryGetValue(kvp.Key + i, out var action) &&
                            action.BeatActionType.HasFlagNoBoxing(BeatType.CatEnd))
                        {
                            catEndKey = kvp.Key + i;
                            isFindCatEnd = true;
                            break;
                        }
                    }

                    if (isFindCatEnd)
                    {
                        var endTime = _gameService.BeatMemo.GetBeatTiming(catEndKey);
                        // ネコノーツ
                        var catNotes = new CatNotes(time, endTime,
                            _gameSettings.DefaultNotesSpeed * _saveManager.Current.HighSpeedRate, NoteType.Cat,
                            _noteObjectPool, _noteConverter, characterType);
                        _catNotesList.Add(catNotes);
                    }
                    else
                    {
                        // No cat note is created, so this entry counts toward no score or combo.
                        Debug.LogError("CatEndが見つかりませんでした");
                    }
                }
                else
                {
                    {
                        // Any note entry without NoteA, such as a NoteB entry, becomes a kick
                        // note.
                        var noteType = beatAction.BeatActionType.HasFlagNoBoxing(BeatType.NoteA)
                            ? NoteType.PressNote
                            : NoteType.KickNote;
                        // Speed is the default scaled by the saved rate; for example, 10 times 1.5
                        // gives 15.
                        var notes = new Notes(time, _gameSettings.DefaultNotesSpeed * _saveManager.Current.HighSpeedRate, noteType,
                            _noteObjectPool, _noteConverter, characterType);
                        _notesList.Add(notes);
                    }

                }
            }

            //チェック用のコレクションにも追加
            _checkNotesList.AddRange(_notesList);
            // The check lists hold the same note objects as the master lists, so a timing set
            // during a check shows up in the counts.
            _checkCatNotesList.AddRange(_catNotesList);
        }

        /// <summary>
        /// Looks up the exact tick in the cache, which also holds entries that are not notes and
        /// entries skipped while paused.
        /// </summary>
        public bool TryMatch(int tick, out BeatType beatType)
        {
            if (_cachedDictionary.TryGetValue(tick, out var action))
            {
                beatType = action.BeatActionType;
                return true;
            }

            beatType = BeatType.None;
            return false;
        }

        /// <summary>
        /// ノーツの移動
        /// </summary>
        public void UpdateNotes(float time)
        {
            // Only notes still in the check lists move; removed notes are no longer updated.
            foreach (var n in _checkNotesList)
            {
                n.UpdateNotes(time);
            }

            foreach (var n in _checkCatNotesList)
            {
                n.UpdateNotes(time);
            }
        }

        /// <summary>
        /// チェック中のノーツに対して判定をする
        /// </summary>
        public void CheckNormalNotes(Func<Notes, CheckState> onCheck)
        {
            if (_checkNotesList.Count == 0)
            {
                return;
            }

            // The callback decides each step in list order. Next continues to the following note.
            // For example, with [a, b, c], if a returns RemoveAndNext, the list becomes [b, c], i
            // goes back to 0, and b is checked next.
            for (var i = 0; i < _checkNotesList.Count; i++)
            {
                var n = _checkNotesList[i];
                var result = onCheck.Invoke(n);
                switch (result)
                {
                    case CheckState.RemoveAndEnd:
                        // Removes one note and stops, so later notes wait for the next call.
                        _checkNotesList.RemoveAt(i);
                        return;
                    case CheckState.RemoveAndNext:
                        _checkNotesList.RemoveAt(i);
                        i--;
                        break;
                    case CheckState.End:
                        return;
                }
            }
        }

        /// <summary>
        /// Uses the same callback protocol as CheckNormalNotes, applied to the cat note check list.
        /// </summary>
        public void CheckCatNotes(Func<CatNotes, CheckState> onCheck)
        {
            if (_checkCatNotesList.Count == 0)
            {
                return;
            }

            for (var i = 0; i < _checkCatNotesList.Count; i++)
            {
                var n = _checkCatNotesList[i];
                var result = onCheck.Invoke(n);
                switch (result)
                {
                    case CheckState.Next:
                        break;
                    case CheckState.RemoveAndEnd:
                        _checkCatNotesList.RemoveAt(i);
                        return;
                    case CheckState.RemoveAndNext:
                        _checkCatNotesList.RemoveAt(i);
                        i--;
                        break;
                    case CheckState.End:
                        return;
                }
            }
        }

        /// <summary>
        /// Both combo checks read every note in the master lists, and empty lists give true.
        /// </summary>
        public bool IsFullCombo()
        {
            return _notesList.TrueForAll(n => n.Timing != TimingType.Miss) &&
                   _catNotesList.TrueForAll(n => n.Timing != TimingType.Miss);
        }

        public bool IsPerfectFullCombo()
        {
            return _notesList.TrueForAll(n => n.Timing == TimingType.Perfect) &&
                   _catNotesList.TrueForAll(n => n.Timing == TimingType.Perfect);
        }

        /// <summary>
        /// Tells the check loops whether to remove the current note and whether to keep going.
        /// </summary>
        public enum CheckState
        {
            RemoveAndEnd,
            RemoveAndNext,
            End,
            Next,
        }
    }
}
