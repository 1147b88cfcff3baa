/*
 * Plays short charts through the game scene and checks judging, scoring, the gauge, story events,
 * note pooling and pausing. Play boots a fresh world, gives the chart to the OnePlaySaveHolder as
 * its song, builds the game scene and runs one frame. It leaves the input solver, the beat play
 * module, the scene and the root in static fields, which At, Tap and Scope read. ResultRecordTests
 * reuses Play, At, Tap, Scope and Root. Last turns a reactive stream into a getter of its latest
 * value, so asserts can read combo, score or gauge after frames run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Arbor;
using Cysharp.Threading.Tasks;
using Example;
using MomottoCrash;
using MornBeat;
using MornInput;
using MornLocalize;
using MornSave;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Spaces in a chart do not count as ticks: in TwoNotes the two notes sit at ticks 8 and 12. A
    /// 3 and the next 4 make one cat note, held from one to the other, as the cat and auto-play
    /// tests count.
    /// </summary>
    public class PlayTests
    {
        // Ticks are 0.125 s apart: tick 8 is at 1 s, tick 12 at 1.5 s.
        internal const string TwoNotes = "00000000 10001000 00000000 E";

        /// <summary>
        /// Set by each Play call and overwritten by the next; At and Tap always act on the latest
        /// play.
        /// </summary>
        private static MornInputSolver _input;
        private static MornBeatPlayModule _beat;
        private static GameObject _scene;
        /// <summary>
        /// Exposed so ResultRecordTests can resolve the holder and save data of the current play.
        /// </summary>
        internal static RootLifetimeScope Root;

        /// <summary>Boots, gives OPSH the chart as its song and builds the game scene; one frame run.</summary>
        internal static ArborFSM Play(string chart, out GameLogic logic, out GameLogicNotesHelper notes, bool auto = false,
            Action<OnePlaySaveHolder, MusicMemo> setup = null)
        {
            Host.NewWorld();
            // Written before the root is booted, so the auto-play flag is already in place when
            // the play starts.
            PlayerPrefs.SetInt("DebugAutoPlayMode", auto ? 1 : 0);
            var root = Root = Host.BootRoot();
            _input = Host.Get<MornInputSolver>(root, "_inputSolver");
            _beat = Host.Resolve<MornBeatControllerMono>(root).PlayModule;
            var holder = Host.Resolve<OnePlaySaveHolder>(root);
            var music = Host.Song(chart);
            // The song is set before the game scene is built, so the scene's prepare state finds
            // it.
            holder.SetMusic(music);
            var fsm = Host.GameScene(out _scene);
            // setup runs after the scene exists but before the first frame. Changes to the holder,
            // the music or scene settings such as GaugeMaxValue are therefore seen when the states
            // start.
            setup?.Invoke(holder, music);
            EngineLoop.Tick();
            // The logic and notes helper are read only after that first frame.
            logic = Host.Get<GameLogic>(Scope, "_gameLogic");
            notes = Host.Get<GameLogicNotesHelper>(Scope, "_notesHelper");
            return fsm;
        }

        internal static GameLifetimeScope Scope => _scene.GetComponent<GameLifetimeScope>();

        /// <summary>
        /// The getter returns 0 until the first value arrives, so combo() reads 0 before any hit.
        /// </summary>
        private static Func<int> Last(IObservable<int> values)
        {
            var last = 0;
            values.Subscribe(x => last = x);
            return () => last;
        }

        /// <summary>Runs frames until the song clock reaches t; the next frame judges at that clock.</summary>
        internal static void At(double t) => EngineLoop.TickUntil(() => _beat.MusicPlayingTime >= t, 1000);

        internal static void Tap(string action, bool release = true)
        {
            // Press, one frame so the press is judged, then release. With release false the key
            // stays held, as the cat test needs.
            _input.GetAction(action).Press();
            EngineLoop.Tick();
            if (release) _input.GetAction(action).Release();
        }

        private static List<T> Field<T>(object o, string name) => Host.Get<List<T>>(o, name);

        [Fact]
        public void PrepareTakesSongCharacterAndDifficultyFromTheHolder()
        {
            var fsm = Play("1E", out _, out var notes, setup: (holder, music) =>
            {
                holder.CurrentGameMode = GameMode.Story;
                holder.SelectedCharacter = CharacterType.Hikaru;
                holder.SelectedDifficulty = DifficultyType.Hard;
                music.isDestroyMode = true;
                // The Hard score holds three notes: a 1, a 2, and a 3-4 cat. At 100 each this
                // gives the asserted 300.
                music.HardMusicScore = new TextAsset("1 0 2 0 3 4 E");
            });
            var prepare = fsm.states[0].behaviours[0];
            // The prepare state gets up to 10 frames to load the clip and video and move on.
            EngineLoop.TickUntil(() => fsm.currentState != fsm.states[0], 10);

            var service = Host.Get<GameService>(Scope, "_gameService");
            // Hikaru was selected, yet in this story destroy-mode play the service reports Daia.
            Assert.Equal((CharacterType.Daia, DifficultyType.Hard), (service.CurrentCharacter, service.Difficulty));
            Assert.Equal(300, notes.MaxScore);
            Assert.Equal(AudioDataLoadState.Loaded, service.BeatMemo.Clip.loadState);
            var video = Host.Get<VideoPlayer>(prepare, "_videoPlayer");
            Assert.True(video.isPrepared && video.isPlaying);
            Assert.Same(fsm.states[1], fsm.currentState);
        }

        [Fact]
        public void AutoPlayJudgesEveryNotePerfect()
        {
            // Notes one tick apart: each auto press is judged once, with its own key.
            var fsm = Play("00000000 11210000 30004000 10000000 E", out var logic, out var notes, auto: true);
            var ended = false;
            logic.OnGameEnd.Subscribe(_ => ended = true);
            // Subscribed before running, so the final combo and score are caught.
            var (combo, score) = (Last(logic.OnComboChanged), Last(logic.OnScoreChanged));

            // Runs the whole song, up to 600 frames.
            EngineLoop.TickUntil(() => ended, 600);

            Assert.Equal("End", fsm.currentState.name);
            // Six notes: 1, 1, 2, 1 in the second group, the 3-4 cat, and the final 1.
            Assert.Equal((6, 0, 0, 0), (notes.PerfectCount, notes.GoodCount, notes.BadCount, notes.MissCount));
            Assert.Equal((6, notes.MaxScore), (combo(), score()));
            // Each auto press and kick was let go after its 0.1 s window.
            var input = Host.Get<GameInputCalculator>(logic, "_input");
            Assert.False(input.Pressing || input.PressEnd || input.Kicking || input.KickEnd);
        }

        /// <summary>
        /// Offsets from the note at 1 s: 0.97 (-0.03) is Perfect, 100 points and 5 gauge. 0.93
        /// (-0.07) and 1.06 (+0.06) are Good, 50 points and no gauge. 0.87 (-0.13) is Bad with 0
        /// points, yet combo still reads 1.
        /// </summary>
        [Theory]
        [InlineData(0.97, TimingType.Perfect, 100, 5)]
        [InlineData(0.93, TimingType.Good, 50, 0)]
        [InlineData(1.06, TimingType.Good, 50, 0)]
        [InlineData(0.87, TimingType.Bad, 0, 0)]
        public void PressJudgesByTheOffsetBands(double pressAt, TimingType expected, int points, int gauge)
        {
            Play(TwoNotes, out var logic, out var notes);
            var (combo, score, gaugeValue) = (Last(logic.OnComboChanged), Last(logic.OnScoreChanged), Last(logic.OnGaugeChanged));
            // A press 0.2 s early judges nothing and leaves the note for the second press.
            At(0.8);
            Tap("Press");
            Assert.Equal(0, combo());

            At(pressAt);
            Tap("Press");

            Assert.Equal(expected, Field<Notes>(notes, "_notesList")[0].Timing);
            Assert.Equal((1, points, gauge), (combo(), score(), gaugeValue()));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WrongKeyOrPassedNoteIsAMissWithARemainSoul(bool kick)
        {
            Play(TwoNotes, out var logic, out var notes);
            var combo = Last(logic.OnComboChanged);
            // The first note is hit at 0.99, so combo is 1.
            At(0.99);
            Tap("Press");
            // A Kick at 1.48 on the second, press-type note is a miss at once. With no input, at
            // 1.63 (0.13 s late) the note has not yet passed and combo is still 1.
            At(kick ? 1.48 : 1.63);
            if (kick) Tap("Kick");
            else EngineLoop.Tick();
            Assert.Equal(kick ? 0 : 1, combo());

            // By 1.7 the passed note is a Miss, combo is reset, and its soul stays in list A while
            // B is empty.
            At(1.7);
            Assert.Equal(0, combo());
            Assert.Equal(TimingType.Miss, Field<Notes>(notes, "_notesList")[1].Timing);
            Assert.Single(Field<NoteObject>(logic, "_remainSoulA"));
            Assert.Empty(Field<NoteObject>(logic, "_remainSoulB"));
        }

        [Fact]
        public void GaugeStaysWithinItsMax()
        {
            // Four notes at 1.0, 1.25, 1.5 and 1.75, each auto-Perfect for +5 gauge, with the max
            // lowered to 12 before the play starts.
            Play("00000000 10101010 E", out var logic, out _, auto: true,
                setup: (_, _) => Host.Get<GameSettings>(Scope, "_gameSettings").GaugeMaxValue = 12);
            var gauge = Last(logic.OnGaugeChanged);
            At(1.3);
            // Two notes give 10. The four notes at 1.8 would give 20, which is held at 12.
            Assert.Equal(10, gauge());
            At(1.8);
            Assert.Equal(12, gauge());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CatHeldToItsEndIsPerfectLetGoEarlyIsAMiss(bool hold)
        {
            // One cat from tick 8 (1 s) to tick 13 (1.625 s).
            Play("00000000 30000400 00000000 E", out var logic, out var notes);
            var (combo, score) = (Last(logic.OnComboChanged), Last(logic.OnScoreChanged));
            At(0.98);
            // Held from 0.98 s, slightly before the cat starts.
            Tap("Press", release: false);
            At(1.3);
            // Letting go at 1.3 s ends the hold before the cat's end at 1.625 s.
            if (!hold) _input.GetAction("Press").Release();
            At(1.8);

            var cat = Field<CatNotes>(notes, "_catNotesList")[0];
            Assert.Equal(hold ? TimingType.Perfect : TimingType.Miss, cat.Timing);
            Assert.Equal(hold ? (1, 100) : (0, 0), (combo(), score()));
        }

        [Fact]
        public void NothingIsJudgedBeforeTheBeatStarts()
        {
            // One press note at tick 0.
            var fsm = Play("1000E", out var logic, out var notes);
            // With the exit link cleared, the prepare state stays current and the beat never
            // starts.
            Host.Link(fsm.states[0].behaviours[0], "_exitStateLink", null);
            EngineLoop.Tick();
            Tap("Press", release: false);

            // UpdateLogic is called directly while the key is held; the note stays in the check
            // list and nothing is judged.
            logic.UpdateLogic(CancellationToken.None);

            Assert.Same(fsm.states[0], fsm.currentState);
            Assert.Single(Field<Notes>(notes, "_checkNotesList"));
            Assert.Equal(0, Last(logic.OnComboChanged)());
        }
            /// <summary>
            /// S at tick 8 (1 s) starts the subtitle. P at tick 32 (4 s) and R at tick 40 (5 s)
            /// enclose the dropped press note at tick 34, while the press at tick 42 is made. That
            /// leaves four scored notes: three cats and that press.
            /// </summary>
            [Fact]
        public void StoryEventsShowSubtitlesChangeCharactersAndPauseNotes()
        {
            // Serif, then three DestroyChange ticks each followed by a cat; a press note inside P..R is not made.
            var fsm = Play("00000000 S0300004 D0300004 D0300004 P0100000 R0100000 D000E", out var logic, out var notes,
                auto: true, setup: (holder, music) =>
                {
                    holder.CurrentGameMode = GameMode.Story;
                    // SerifInfo is a non-public nested type, so it is built and filled by
                    // reflection: a localized key "line" shown for 0.5 s.
                    var info = typeof(MusicMemo).GetNestedType("SerifInfo", BindingFlags.NonPublic);
                    var serif = Activator.CreateInstance(info);
                    info.GetField("Serif").SetValue(serif, new MornLocalizeString { StringType = MornLocalizeStringType.Localized, Key = "line" });
                    info.GetField("Duration").SetValue(serif, 0.5f);
                    Host.Get<IList>(music, "_serifs").Add(serif);
                    // The UI object is put under the scene before Fill, so its blanks are filled
                    // too.
                    new GameObject("UI").AddComponent<UIGameMain>().transform.SetParent(_scene.transform);
                    SceneBlanks.Fill(_scene);
                });
            // The table's columns are key, jp and en; with the language set to en, "line" reads
            // "hello".
            Host.Set(MornLocalizeGlobal.I, "_table", new TextAsset("key,jp,en\nline,こんにちは,hello"));
            Host.Resolve<SaveManager>(Root).Current.Language = "en";
            var subtitle = Host.Get<TMP_Text>(_scene.GetComponentInChildren<UIGameMain>(), "_subtitle");
            var service = Host.Get<GameService>(Scope, "_gameService");
            var changes = new List<CharacterType>();
            service.OnCharacterChanged.Subscribe(changes.Add);

            // 1.05 s is just after the S at 1 s and within its 0.5 s duration.
            At(1.05);
            Assert.Equal("hello", subtitle.text);
            At(7.0);

            Assert.Equal("End", fsm.currentState.name);
            // By 7 s the song has ended and the subtitle is cleared.
            Assert.Equal(string.Empty, subtitle.text);
            // Three character changes, one for each D in the chart, in this order.
            Assert.Equal(new[] { CharacterType.Hikaru, CharacterType.Seika, CharacterType.Daia }, changes);
            Assert.Equal((4, 4), (notes.MaxScore / 100, notes.PerfectCount));
            // Each cat went back to the queue of its own character.
            var pool = Host.Get<NoteObjectPool>(Scope, "_noteObjectPool");
            foreach (var queue in new[] { "_catPoolDaiaQueue", "_catPoolHikaruQueue", "_catPoolSeikaQueue" })
                Assert.Equal(3, Host.Get<Queue<NoteObject>>(pool, queue).Count);
        }

        [Fact]
        public void PooledNoteFadesAgainWhenItCrashesASecondTime()
        {
            Play(TwoNotes, out _, out _);
            // A soul A is rented straight from the pool, without a chart note.
            var note = Host.Get<NoteObjectPool>(Scope, "_noteObjectPool").RentSoulA();
            var death = Host.Get<SpriteRenderer>(note, "_deathRenderer");
            // The first crash runs to completion and leaves the death renderer at alpha 0.
            var crash = note.CrashAsync(CancellationToken.None);
            EngineLoop.TickUntil(() => crash.IsCompleted, 100);
            Assert.Equal(0f, death.color.a);

            // A second crash on the same pooled object: 21 frames later alpha is between 0.4 and
            // 0.6, so the fade starts over instead of staying at 0.
            note.CrashAsync(CancellationToken.None).Forget();
            for (var i = 0; i < 21; i++) EngineLoop.Tick();
            Assert.InRange(death.color.a, 0.4f, 0.6f);
        }

        [Fact]
        public void PauseStopsTheBeatAndCountsDownToResume()
        {
            // Eight press notes, from 1.0 s to 2.75 s, 0.25 s apart.
            var fsm = Play("00000000 10101010 10101010 E", out var logic, out var notes, auto: true);
            var combo = Last(logic.OnComboChanged);
            At(1.3);
            // Pausing at 1.3 s, after two notes, moves to states[3].
            Tap("Pause");
            Assert.Same(fsm.states[3], fsm.currentState);
            var (clock, before) = (_beat.MusicPlayingTime, combo());
            // Over 120 paused frames neither the song clock nor the combo moves.
            for (var i = 0; i < 120; i++) EngineLoop.Tick();
            Assert.Equal((clock, before), (_beat.MusicPlayingTime, combo()));

            // A second Pause starts the countdown in states[4].
            Tap("Pause");
            var text = Host.Get<TMP_Text>(fsm.states[4].behaviours[0], "_countDownText");
            var shown = new List<string>();
            EngineLoop.TickUntil(() =>
            {
                // Records each distinct text, so the list shows 3, 2, 1 and then null once the
                // text is cleared, before the state returns to states[2].
                if (shown.Count == 0 || shown[^1] != text.text) shown.Add(text.text);
                return fsm.currentState == fsm.states[2];
            }, 400);
            Assert.Equal(new[] { "3", "2", "1", null }, shown);
            // The clock resumes within 0.02 s of where it paused.
            Assert.InRange(_beat.MusicPlayingTime, clock, clock + 0.02);

            // The six notes after the pause are still judged, and combo carries across the pause:
            // 8 Perfect, combo 8.
            At(3.2);
            Assert.Equal("End", fsm.currentState.name);
            Assert.Equal((8, 8), (notes.PerfectCount, combo()));
        }
    }
}
