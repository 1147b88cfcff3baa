/*
 * Drives the after-game flow: branch states that pick a link from the one-play holder, the
 * tutorial end, the result screen with its count-up, face, voice and retry menu, and the affinity
 * screen that turns play points into milestones and levels. Each test starts a new world and
 * resolves the shared holders from the boot root. It writes the play into them, builds a state
 * machine scene, links states by field name and fills the remaining blanks. It then ticks the
 * engine loop and checks the current state name, fields read back by name, or the save file. The
 * screen helpers build one default play so each case only changes the values it is about.
 */
using System;
using System.Linq;
using Arbor;
using ChocDino.UIFX;
using Example;
using MomottoCrash;
using MomottoCrash.Result;
using MornLocalize;
using MornUGUI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each expected state name below is the name of the link field the behaviour took, because
    /// every link gets a target state named after its own field.
    /// </summary>
    public class ResultTests
    {
        // ---- after-game branching

        [Theory]
        [InlineData(typeof(GameModeBranchState), GameMode.None, false, false, MusicClearType.Clear, false, "_none")]
        [InlineData(typeof(GameModeBranchState), GameMode.Story, false, false, MusicClearType.Clear, false, "_story")]
        [InlineData(typeof(GameModeBranchState), GameMode.FreePlay, false, false, MusicClearType.Clear, false, "_freePlay")]
        [InlineData(typeof(GameStoryBranchState), GameMode.Story, true, true, MusicClearType.Failed, false, "_isTutoiral_Story")]
        [InlineData(typeof(GameStoryBranchState), GameMode.FreePlay, true, false, MusicClearType.Clear, false, "_isTutoiral")]
        [InlineData(typeof(GameStoryBranchState), GameMode.Story, false, true, MusicClearType.Failed, false, "_isDestroy_notClear")]
        [InlineData(typeof(GameStoryBranchState), GameMode.Story, false, true, MusicClearType.FullCombo, false, "_isDestroy_clear")]
        [InlineData(typeof(GameStoryBranchState), GameMode.FreePlay, false, true, MusicClearType.Failed, false, "_isNormal")]
        [InlineData(typeof(ResultAffinityStateExit), GameMode.FreePlay, false, false, MusicClearType.Failed, false, "_onFreePlayMode")]
        [InlineData(typeof(ResultAffinityStateExit), GameMode.Story, false, false, MusicClearType.Failed, false, "_onStoryModeFailed")]
        [InlineData(typeof(ResultAffinityStateExit), GameMode.Story, false, false, MusicClearType.Failed, true, "_onStoryModeSuccess")]
        [InlineData(typeof(ResultAffinityStateExit), GameMode.Story, false, false, MusicClearType.Clear, false, "_onStoryModeSuccess")]
        public void BranchStatesTakeTheLinkTheHolderCallsFor(Type stateType, GameMode mode, bool tutorial,
            bool destroy, MusicClearType clear, bool forceSkip, string expected)
        {
            Host.NewWorld();
            // Only this key separates the two Story and Failed rows for the affinity exit: without
            // it the exit takes _onStoryModeFailed, and with it the same play takes
            // _onStoryModeSuccess.
            if (forceSkip) PlayerPrefs.SetInt("DebugForceResultSkip", 1);
            var holder = Host.Resolve<OnePlaySaveHolder>(Host.BootRoot());
            holder.CurrentGameMode = mode;
            holder.LatestMusicClearType = clear;
            // The story branch is read inside a game scene, so it gets a GameLifetimeScope whose
            // GameService is started further down; the other branch types get a plain scene.
            var fsm = stateType == typeof(GameStoryBranchState)
                ? Host.Scene<GameLifetimeScope>(out var scene, stateType)
                : Host.Scene(out scene, stateType);
            // Host.Scene puts the behaviour of stateType first on the first state, so this is the
            // branch under test.
            var branch = fsm.states[0].behaviours[0];
            // Each StateLink field of the branch type gets its own target state named after the
            // field, so whichever link fires, the current state name shows which one it was.
            foreach (var link in SceneBlanks.SerializedFields(stateType).Where(f => f.FieldType == typeof(StateLink)))
            {
                Host.Link(branch, link.Name, fsm.AddState(link.Name));
            }

            SceneBlanks.Fill(scene);
            // The music carries the tutorial and destroy flags the story branch reads. In the
            // rows, tutorial wins over destroy (Story gives _isTutoiral_Story, FreePlay gives
            // _isTutoiral). A destroy play in Story splits on clear type (Failed gives
            // _isDestroy_notClear, FullCombo gives _isDestroy_clear), and destroy in FreePlay
            // gives _isNormal.
            var music = Music("song", tutorial);
            music.isDestroyMode = destroy;
            holder.SetMusic(music);
            // The service gets the holder's story flag and the same music, with Daia on Easy, so
            // the branch sees the play the holder describes.
            if (scene.GetComponent<GameLifetimeScope>() is { } game)
            {
                Host.Get<GameService>(game, "_gameService").Initialize(holder.IsStoryMode, music, CharacterType.Daia,
                    DifficultyType.Easy);
            }

            // A single frame enters the start state and lets the branch take its link.
            EngineLoop.Tick();

            Assert.Equal(expected, fsm.currentState.name);
        }

        [Theory]
        [InlineData(GameMode.Story, true)]
        [InlineData(GameMode.FreePlay, false)]
        public void TutorialEndRestoresTheCachedSongOnlyInStory(GameMode mode, bool restored)
        {
            Host.NewWorld();
            var holder = Host.Resolve<OnePlaySaveHolder>(Host.BootRoot());
            var (tutorial, song) = (Music("tutorial", true), Music("song"));
            holder.CurrentGameMode = mode;
            // Starting point: the tutorial is the latest music and the song is cached, which is
            // the pair the FreePlay row still holds at the end.
            holder.SetTutorial(tutorial, song);
            Host.Scene(out var scene, typeof(GameTutorialEndState));
            SceneBlanks.Fill(scene);

            // One frame lets the end state enter and act on the holder.
            EngineLoop.Tick();

            // In Story the cached song becomes the latest music again and the cache is emptied. In
            // FreePlay both stay as SetTutorial left them.
            Assert.Same(restored ? song : tutorial, holder.LatestMusic);
            Assert.Equal(restored ? null : song, holder.CachedMusic);
        }

        // ---- result screen

        [Fact]
        public void ResultScreenCountsUpShowsThePlayAndGoesBack()
        {
            // Perfect on Hard with rank MMM is the case that selects the most special face, the
            // AllPerfectHard voice line and the perfect badge checked below.
            var s = ResultScreen(h =>
            {
                h.SelectedDifficulty = DifficultyType.Hard;
                h.LatestMusicClearType = MusicClearType.Perfect;
                h.LatestMusicRank = MusicRank.MMM;
            });

            EngineLoop.Tick(); // start state entered
            Assert.Equal("Result", s.Fsm.currentState.name);
            // Retry is linked from the count-up's _next, so reaching it means the 0.5 s count to
            // 305 has ended; 120 frames is only a cap.
            Assert.True(EngineLoop.TickUntil(() => s.Fsm.currentState.name == "Retry", 120));
            // This confirms that the move to Retry waited for the full count-up duration and did
            // not skip it.
            Assert.True(Time.time >= 0.5f);

            // 305 shows as 5, 0, 3 from the ones digit up.
            var digits = Host.Get<Sprite[]>(s.Digits, "_sprites");
            // The three images run from the ones digit up, and each one shows the sprite indexed
            // by its digit value.
            Assert.Equal(new[] { digits[5], digits[0], digits[3] },
                Host.Get<Image[]>(s.Digits, "_images").Select(i => i.sprite));
            // The music key "song" reads as "Song" from the en column of the table that
            // ResultScreen installs.
            Assert.Equal("Song", Host.Get<TextMeshProUGUI>(s.Scene.GetComponentInChildren<ResultInitAction>(), "_musicName").text);
            // The level shown is HardDifficulity, 7, because the selected difficulty is Hard.
            Assert.Equal("Lv 7", Host.Get<TextMeshProUGUI>(s.Info, "_musicLevelText").text);
            var badge = Host.Get<Image>(s.Info, "_fullComboImage");
            Assert.True(badge.gameObject.activeSelf);
            Assert.Same(Host.Get<Sprite>(s.Info, "_perfectSprite"), badge.sprite);
            // The rank front sprite is picked by the enum value of the rank, so the array needs an
            // entry at that index.
            Assert.Same(Host.Get<Sprite[]>(s.Info, "_musicRankFrontSprites")[(int)MusicRank.MMM],
                Host.Get<Image>(s.Info, "_musicRankFrontImage").sprite);
            // Only KeyAllPerfectHard was given the key "line", whose en text is "Amazing", so this
            // text shows that the AllPerfectHard line was chosen.
            Assert.Equal("Amazing", Host.Get<TextMeshProUGUI>(s.Info, "_characterCommentText").text);
            Assert.Equal(Vector3.one, Host.Get<Transform>(s.Info, "_characterCommentTransform").localScale);
            Assert.Same(Host.Get<Sprite>(s.Face, "_rareFaceMost"), Host.Get<SpriteRenderer>(s.Face, "_faceRenderer").sprite);
            var voice = Host.Get<AudioSource>(s.Select, "_voiceSource");
            Assert.True(voice.isPlaying);
            Assert.Same(s.Voice.AllPerfectHard, voice.clip);
            // The gauge shows LatestGaugePercent, 75. It can only read 75 because ResultScreen
            // raised the slider's maximum to 100.
            Assert.Equal(75f, Host.Get<Slider>(s.Scene.GetComponentInChildren<ResultTensionGaugeController>(), "_gauge").value);
            var update = s.Scene.GetComponentInChildren<ResultShowUpdateScore>();
            // The shown gain is UpdateRecordScore, 1200, and a gain above zero also lights the new
            // mark.
            Assert.Equal("↑ 1200", Host.Get<TextMeshProUGUI>(update, "_updateText").text);
            Assert.True(Host.Get<GameObject>(update, "_new").activeSelf);
            var difficulty = Host.Get<TextMeshProUGUI>(s.Scene.GetComponentInChildren<ResultDifficultyText>(), "_text");
            Assert.Equal(("HARD", (Color)new Color32(255, 97, 126, 255)), (difficulty.text, difficulty.color));

            // Down moves the menu to the back-to-map entry, then submit takes that link.
            Press(s.Retry, "DS");
            Assert.Equal("Map", s.Fsm.currentState.name);
            // The whole run must log no errors, including from behaviours whose fields were left
            // to SceneBlanks.
            Assert.Empty(Debug.Errors);
        }

        /// <summary>
        /// The choice follows the last direction pressed and does not wrap. S alone keeps the first
        /// entry (Game), DUS ends on up (Game), and UDDS ends on down, where a second down stays on
        /// Map.
        /// </summary>
        [Theory]
        [InlineData("S", "Game")]
        [InlineData("DUS", "Game")]
        [InlineData("UDDS", "Map")]
        public void ResultRetryChoosesByTheLastDirection(string presses, string expected)
        {
            var s = ResultScreen(_ => { });
            // Presses only count once the retry state is current, so the count-up is run out
            // first.
            EngineLoop.TickUntil(() => s.Fsm.currentState?.name == "Retry", 120);

            Press(s.Retry, presses);

            Assert.Equal(expected, s.Fsm.currentState.name);
        }

        /// <summary>Rank, clear type and difficulty pick the face, the voice line, the scream and the badge.</summary>
        [Theory]
        [InlineData(MusicRank.A, MusicClearType.Clear, DifficultyType.Easy, "_goodFace", "ResultNormal", "_screamGood", null)]
        [InlineData(MusicRank.M, MusicClearType.Clear, DifficultyType.Easy, "_rareFace", "ResultGood", "_screamGreat", null)]
        [InlineData(MusicRank.MMM, MusicClearType.Failed, DifficultyType.Hard, "_badFace", "ResultBad", "_screamGood", null)]
        [InlineData(MusicRank.MM, MusicClearType.FullCombo, DifficultyType.VeryHard, "_rareFace", "FullComboHard", "_screamGreat", "_fullComboSprite")]
        [InlineData(MusicRank.B, MusicClearType.Perfect, DifficultyType.Normal, "_goodFace", "AllPerfectNormal", "_screamGreat", "_perfectSprite")]
        [InlineData(MusicRank.B, MusicClearType.Perfect, DifficultyType.VeryHard, "_rareFaceMost", "AllPerfectHard", "_screamGreat", "_perfectSprite")]
        public void ResultFaceVoiceAndBadgeFollowThePlay(MusicRank rank, MusicClearType clear, DifficultyType difficulty,
            string face, string voice, string scream, string badge)
        {
            // Each row shows one mapping. A Failed play gets the bad face and bad line even with
            // rank MMM. FullCombo and Perfect switch to their own lines and badges by difficulty,
            // and Perfect on VeryHard is the one that reaches the most special face.
            var s = ResultScreen(h =>
            {
                h.LatestMusicRank = rank;
                h.LatestMusicClearType = clear;
                h.SelectedDifficulty = difficulty;
            });

            // One frame is enough here: the face, voice and panel are set when the start state is
            // entered, before the count-up runs.
            EngineLoop.Tick();

            Assert.Same(Host.Get<Sprite>(s.Face, face), Host.Get<SpriteRenderer>(s.Face, "_faceRenderer").sprite);
            // The expected clip is read by name from the voice config by reflection, so each row's
            // voice string has to match a field of GirlVoiceConfig.
            Assert.Same(typeof(GirlVoiceConfig).GetField(voice)!.GetValue(s.Voice),
                Host.Get<AudioSource>(s.Select, "_voiceSource").clip);
            // The scream plays on the separate effect source, not on the voice source.
            Assert.Same(Host.Get<AudioClip>(s.Select, scream), Host.Get<AudioSource>(s.Select, "_seSource").clip);
            var image = Host.Get<Image>(s.Info, "_fullComboImage");
            Assert.Equal(badge != null, image.gameObject.activeSelf);
            // The gauge result image depends only on whether the play failed, not on rank or
            // difficulty.
            Assert.Same(Host.Get<Sprite>(s.Info, clear == MusicClearType.Failed ? "_failedSprite" : "_clearSprite"),
                Host.Get<Image>(s.Info, "_gaugeResultImage").sprite);
            // Without a badge the image is only checked as hidden, because its sprite is not set
            // in that case.
            if (badge != null) Assert.Same(Host.Get<Sprite>(s.Info, badge), image.sprite);
        }

        [Fact]
        public void TutorialShowsNoDifficultyAndNoGainShowsNoNewMark()
        {
            var s = ResultScreen(h =>
            {
                // The music object is the one already put in the holder, so flagging it here
                // changes the play that the screen reads.
                h.LatestMusic.isTutorial = true;
                h.UpdateRecordScore = 0;
            });

            EngineLoop.Tick();

            // The tutorial leaves the difficulty text unset, so it stays null and is not cleared
            // to an empty string.
            Assert.Null(Host.Get<TextMeshProUGUI>(s.Scene.GetComponentInChildren<ResultDifficultyText>(), "_text").text);
            var update = s.Scene.GetComponentInChildren<ResultShowUpdateScore>();
            Assert.False(Host.Get<GameObject>(update, "_new").activeSelf);
            // "old" was written into the text by ResultScreen. A zero gain leaves that text as it
            // was and keeps the new mark hidden.
            Assert.Equal("old", Host.Get<TextMeshProUGUI>(update, "_updateText").text);
        }

        /// <summary>
        /// These are the handles tests read back by field name after the screen has run.
        /// </summary>
        private sealed record Screen(ArborFSM Fsm, GameObject Scene, ResultInfoSettingController Info, ImageText Digits,
            ResultFaceState Face, SetResultFaceSelect Select, ResultRetryState Retry, GirlVoiceConfig Voice);

        /// <summary>
        /// The result scene: a start state with the name, face, voice and count-up behaviours (Score 305 in 0.5 s),
        /// then the retry menu linking to Game / Map; the panel, gauge, difficulty and update-score objects.
        /// The play was Daia, Hard level 7, 75 % gauge, 1200 over the old record, unless setup changes it.
        /// </summary>
        private static Screen ResultScreen(Action<OnePlaySaveHolder> setup)
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            // The language has to be en so that localized strings take the en column of the table
            // below.
            Host.Resolve<SaveManager>(root).Current.Language = "en";
            // Three keys are used: "song" for the music name, "line" for the one voice line whose
            // comment is checked, and "ok" for every other line.
            Host.Set(MornLocalizeGlobal.I, "_table",
                new TextAsset("key,jp,en\nsong,曲,Song\nline,すごい,Amazing\nok,よし,Okay"));
            var holder = Host.Resolve<OnePlaySaveHolder>(root);
            var music = Music("song");
            music.HardDifficulity = 7;
            holder.SetMusic(music);
            holder.SelectedDifficulty = DifficultyType.Hard;
            holder.LatestGaugePercent = 75;
            holder.UpdateRecordScore = 1200;
            setup(holder);
            // The count-up animates toward this stored score, 305.
            Host.Resolve<ResultHolder>(root).SetResult(ResultType.Score, 305);
            var voice = Host.Get<GirlVoiceConfig>(root, "_voiceConfigDaia");
            // Every localized key on Daia's voice config points at "ok" except KeyAllPerfectHard,
            // so the comment text shows whether that exact line was picked.
            foreach (var key in typeof(GirlVoiceConfig).GetFields().Where(f => f.FieldType == typeof(MornLocalizeString)))
            {
                key.SetValue(voice, Localized(key.Name == "KeyAllPerfectHard" ? "line" : "ok"));
            }

            var fsm = Host.Scene(out var scene);
            var go = fsm.gameObject;
            var init = go.AddComponent<ResultInitAction>();
            var face = go.AddComponent<ResultFaceState>();
            var select = go.AddComponent<SetResultFaceSelect>();
            var count = go.AddComponent<ResultSetProcess>();
            var retry = go.AddComponent<ResultRetryState>();
            // The four behaviours share the start state, so name, face, voice and count-up all
            // start on the same frame.
            fsm.AddState("Result", init, face, select, count);
            // Retry is reached only through the count-up's _next link, after its duration.
            Host.Link(count, "_next", fsm.AddState("Retry", retry));
            Host.Link(retry, "_retry", fsm.AddState("Game"));
            Host.Link(retry, "_backToMap", fsm.AddState("Map"));
            Host.Set(count, "_resultType", ResultType.Score);
            Host.Set(count, "_duration", 0.5f);
            // There are ten digit sprites, indexed by digit value, and three images, enough for
            // the three digits of 305.
            var digits = TestScene.Child<ImageText>(scene);
            Host.Set(digits, "_sprites", Sprites(10));
            Host.Set(digits, "_images", new[] { TestScene.Child<Image>(scene), TestScene.Child<Image>(scene), TestScene.Child<Image>(scene) });
            Host.Set(count, "_imageText", digits);
            // Fields a test reads back get their own components here, before Fill shares one
            // object among the rest.
            Own<TextMeshProUGUI>(init, "_musicName", scene);
            Own<SpriteRenderer>(face, "_faceRenderer", scene);
            foreach (var f in new[] { "_selectRetry", "_selectBackToMap" }) Own<Image>(retry, f, scene);
            foreach (var f in new[] { "_voiceSource", "_seSource" }) Own<AudioSource>(select, f, scene);

            var info = TestScene.Child<ResultInfoSettingController>(scene);
            foreach (var f in new[] { "_gaugeResultImage", "_fullComboImage", "_musicRankFrontImage" }) Own<Image>(info, f, scene);
            foreach (var f in new[] { "_musicLevelText", "_characterCommentText" }) Own<TextMeshProUGUI>(info, f, scene);
            Own<SpriteRenderer>(info, "_backLeftGroundImage", scene);
            // Each sprite array is sized to hold every index the panel picks from it; for example,
            // MMM must be a valid index into the eight rank sprites.
            Host.Set(info, "_musicLevelSprites", Sprites(4));
            Host.Set(info, "_musicRankBackSprites", Sprites(8));
            Host.Set(info, "_musicRankFrontSprites", Sprites(8));
            Host.Set(info, "_clearCommentSprites", Sprites(3));
            Host.Set(info, "_backLeftGroundSprites", Sprites(3));
            Host.Set(select, "_resultInfo", info);
            // Unity's Slider clamps its value to maxValue, which is 1 by default, so without 100
            // here a 75 % gauge would read 1.
            Own<Slider>(TestScene.Child<ResultTensionGaugeController>(scene), "_gauge", scene).maxValue = 100;
            Own<TextMeshProUGUI>(TestScene.Child<ResultDifficultyText>(scene), "_text", scene);
            // The starting text "old" lets a test see whether the update step wrote anything.
            Own<TextMeshProUGUI>(TestScene.Child<ResultShowUpdateScore>(scene), "_updateText", scene).text = "old";
            // Fill runs last, so it only reaches the fields that were not set above.
            SceneBlanks.Fill(scene);
            return new Screen(fsm, scene, info, digits, face, select, retry, voice);
        }

        /// <summary>One frame per letter: U/D press the retry menu's up/down, S the shared submit.</summary>
        private static void Press(ResultRetryState retry, string presses)
        {
            foreach (var p in presses)
            {
                // Any letter other than U or D counts as submit.
                var action = p switch
                {
                    'U' => Host.Get<InputActionReference>(retry, "_up").action,
                    'D' => Host.Get<InputActionReference>(retry, "_down").action,
                    _ => MornUGUIGlobal.I.InputSubmit,
                };
                action.Press();
                // The action is held for exactly one frame so that it reads as a single press.
                EngineLoop.Tick();
                action.Release();
            }

            // The extra frame lets a transition started on the last press take effect before the
            // caller checks the state.
            EngineLoop.Tick();
        }

        // ---- character affinity

        [Fact]
        public void AffinityGainsAMilestoneThenFillsStepByStep()
        {
            // 130 points on level 1, where a milestone costs 100, pass one milestone and leave 30.
            // That gives mid level 2, 30 points and 2 pieces, and a new piece is not yet marked as
            // checked.
            var a = AffinityScreen(1, 1, 0, 130);

            Assert.True(SaveManagerUtil.TryLoad(out var file));
            var saved = file.GetCharacterAffinity("Daia");
            Assert.Equal((1, 2, 30, 2, false), (saved.Level, saved.MidLevel, saved.Point, saved.HavePeaceCount, saved.isCheckNewPeace));
            var slider = Host.Get<Slider>(a.Controller, "_affinitySlider");
            // The bar first fills to the milestone, 100, and stops there with the reward and the
            // first goal particle showing.
            EngineLoop.TickUntil(() => !a.Controller.IsAnimating(), 300);
            Assert.Equal(100f, slider.value);
            Assert.True(a.Controller.IsShowReward());
            Assert.True(Host.Get<ParticleSystem[]>(a.Controller, "_goalParticles")[0].isPlaying);

            // The first press hides the reward and lets the bar show the 30 left over, but stays
            // in the state; the second press leaves it.
            Step(a);
            Assert.Equal((130f, false), (slider.value, a.Controller.IsShowReward()));
            Assert.Equal(nameof(CharacterAffinityState), a.Fsm.currentState.name);

            Step(a);
            Assert.Equal("Done", a.Fsm.currentState.name);
        }

        /// <summary>
        /// Max level 3, three milestones, 100 points a milestone on level 1 and 200 from level 2, two pieces a
        /// milestone: the saved result, the presses the state takes to leave, the level label and the milestones
        /// drawn as passed at the end.
        /// </summary>
        [Theory]
        [InlineData(1, 1, 0, 250, MusicClearType.Clear, 2, 1, 0, 4, 1, "2", 0)] // last milestone: next level, rest dropped
        [InlineData(2, 1, 0, 250, MusicClearType.Clear, 2, 2, 50, 2, 2, "2", 1)] // the level's own threshold
        [InlineData(1, 1, 95, 500, MusicClearType.Failed, 1, 2, 5, 2, 2, "1", 1)] // failed with D adds 10 only
        [InlineData(3, 2, 0, 500, MusicClearType.Clear, 3, 3, 0, 2, 1, "3", 1)] // the max level holds
        [InlineData(3, 3, 0, 500, MusicClearType.Clear, 3, 3, 0, 0, 1, "3", 2)] // already at max: nothing added
        [InlineData(2, 3, 40, 100, MusicClearType.Clear, 3, 1, 100, 0, 1, "3", 0)] // full milestones below max: level up first
        [InlineData(1, 2, 0, 100, MusicClearType.Clear, 2, 1, 0, 2, 1, "2", 0)] // a milestone, then the next level
        public void AffinityPointsBecomeMilestonesAndLevels(int level, int mid, int point, int add, MusicClearType clear,
            int newLevel, int newMid, int newPoint, int pieces, int presses, string label, int passed)
        {
            var a = AffinityScreen(level, mid, point, add, clear);

            // Example for the second row: level 2 costs 200 a milestone, so 250 points pass one
            // milestone (mid 1 to 2) with 50 left and 2 pieces. Two presses leave the state.
            Assert.Equal(presses, PressUntilDone(a));

            Assert.True(SaveManagerUtil.TryLoad(out var file));
            var saved = file.GetCharacterAffinity("Daia");
            Assert.Equal((newLevel, newMid, newPoint, pieces), (saved.Level, saved.MidLevel, saved.Point, saved.HavePeaceCount));
            Assert.Equal(label, Host.Get<TextMeshProUGUI>(a.Controller, "_levelText").text);
            // Only two milestone cells exist, so at most two can be drawn as passed.
            var cells = Host.Get<CharacterAffinityController.MidLevelUI[]>(a.Controller, "_midLevelUIs").Select(u => u.midLevelCell);
            Assert.Equal(passed, cells.Count(c => c.color.a == 0.5f)); // milestones drawn as passed
        }

        private sealed record Affinity(ArborFSM Fsm, CharacterAffinityController Controller);

        /// <summary>The affinity screen for Daia, whose save holds level/mid/point, after a play worth add points (rank D).</summary>
        private static Affinity AffinityScreen(int level, int mid, int point, int add, MusicClearType clear = MusicClearType.Clear)
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var save = Host.Resolve<SaveManager>(root);
            // The starting level, milestone and points are saved before the scene starts, so the
            // state starts from the saved values.
            var stored = save.Current.GetCharacterAffinity("Daia");
            (stored.Level, stored.MidLevel, stored.Point) = (level, mid, point);
            save.Save();
            var holder = Host.Resolve<OnePlaySaveHolder>(root);
            (holder.LatestAddCharacterAffinityPoint, holder.LatestMusicClearType, holder.LatestMusicRank) = (add, clear, MusicRank.D);

            var fsm = Host.Scene(out var scene, typeof(CharacterAffinityState));
            var state = fsm.states[0].behaviours[0];
            // Reaching "Done" is how the tests tell that the state has finished.
            Host.Link(state, "_next", fsm.AddState("Done"));
            var controller = Host.Set(state, "_affinityController", TestScene.Child<CharacterAffinityController>(scene));
            var config = Host.Set(controller, "_levelConfig", ScriptableObject.CreateInstance<CharacterAffinityLevelConfig>());
            Host.Set(config, "_maxLevel", 3);
            Host.Set(config, "_maxMidLevel", 3);
            // Level 1 costs 100 points a milestone. From level 2 on the cost is 200, up to max
            // level 3 with three milestones each.
            config.Thresholds.Add(new() { levelStart = 1, requiredMidLevelPoints = 100 });
            config.Thresholds.Add(new() { levelStart = 2, requiredMidLevelPoints = 200 });
            var points = ScriptableObject.CreateInstance<CharacterAffinityPointConfig>();
            // Each passed milestone gives two pieces, so the piece counts in the cases are twice
            // the number of milestones passed.
            Host.Set(points, "_defaultGetPanelPeaceCount", 2);
            Host.Set(controller, "_characterAffinityPointConfig", points);
            Host.Set(controller, "_goalParticles", Enumerable.Range(0, 3).Select(_ => TestScene.Child<ParticleSystem>(scene)).ToArray());
            Host.Set(controller, "_midLevelUIs", Enumerable.Range(0, 2).Select(_ => new CharacterAffinityController.MidLevelUI
            {
                midLevelFlag = TestScene.Child<Image>(scene), midLevelCell = TestScene.Child<Image>(scene), glowFilter = TestScene.Child<GlowFilter>(scene),
            }).ToArray());
            Own<TextMeshProUGUI>(controller, "_levelText", scene);
            Own<Slider>(controller, "_affinitySlider", scene);
            SceneBlanks.Fill(scene);
            // The state is entered after the controller's Start, as when an earlier result state leads to it.
            fsm.gameObject.SetActive(false);
            EngineLoop.Tick();
            fsm.gameObject.SetActive(true);
            EngineLoop.Tick();
            return new Affinity(fsm, controller);
        }

        /// <summary>One press of the state's action, then frames until the step has played.</summary>
        private static void Step(Affinity a)
        {
            var action = Host.Get<InputActionReference>(a.Fsm.states[0].behaviours[0], "_inputAction").action;
            action.Press();
            EngineLoop.Tick();
            action.Release();
            // Each step waits for the controller's animation to end, capped at 300 frames, so the
            // next press is not taken mid-animation.
            EngineLoop.TickUntil(() => !a.Controller.IsAnimating(), 300);
        }

        private static int PressUntilDone(Affinity a)
        {
            // The animation started on entry has to end before the first press, or that press
            // would land while it still plays.
            EngineLoop.TickUntil(() => !a.Controller.IsAnimating(), 300);
            var presses = 0;
            // At most six presses are tried, so a state that never reaches "Done" returns 6 and
            // fails the count check instead of looping.
            for (; presses < 6 && a.Fsm.currentState.name != "Done"; presses++) Step(a);
            return presses;
        }

        // ---- helpers

        private static MusicMemo Music(string key, bool tutorial = false)
        {
            var music = ScriptableObject.CreateInstance<MusicMemo>();
            music.name = key;
            music.isTutorial = tutorial;
            // The music's key is a localized string, so its shown name is looked up in the test
            // table, as "song" becomes "Song".
            Host.Set(music, "key", Localized(key));
            return music;
        }

        private static MornLocalizeString Localized(string key) =>
            new() { StringType = MornLocalizeStringType.Localized, Key = key };

        /// <summary>
        /// Each sprite is a separate object, so Assert.Same can tell which index was picked; the
        /// names only help when reading failures.
        /// </summary>
        private static Sprite[] Sprites(int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = $"s{i}" }).ToArray();

        /// <summary>Gives the field its own new component, where Fill would share the scene's first one.</summary>
        private static T Own<T>(object target, string field, GameObject scene) where T : Component =>
            Host.Set(target, field, TestScene.Child<T>(scene));
    }
}
