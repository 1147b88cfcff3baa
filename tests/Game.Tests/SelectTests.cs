/*
 * Drives the menu's character, song, difficulty and option screens with key presses, then checks
 * what each one records in the per-play holder or save data, which sounds it starts and which
 * ArborFSM state it moves to. Each test calls one of CharacterScene, MusicScene or OptionScene.
 * These first call Boot for a fresh world, then wire the state under test, link its exits to named
 * empty states, and tick once so the start state runs. Input is read by Action from the last
 * behaviour of a state and fed in through TestScene.Press. Boot resets _root, _holder, _save and
 * _ng, which the assertions read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arbor;
using Example;
using MomottoCrash;
using MornLocalize;
using MornSound;
using MornUGUI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Category = MomottoCrash.MusicOptionItem.musicOptionCategory;

namespace Game.Tests
{
    public class SelectTests
    {
        /// <summary>
        /// Boot fills all four fields, so they are only valid after a scene helper has run in the
        /// current test.
        /// </summary>
        private RootLifetimeScope _root;
        private OnePlaySaveHolder _holder;
        private SaveData _save;
        /// <summary>
        /// The clip that Boot puts into MomottoGlobal's _buttonNgClip; a refusal is detected by
        /// finding this exact instance on a source.
        /// </summary>
        private AudioClip _ng;

        [Fact]
        public void RightPicksHikaruAndSubmitGoesOn()
        {
            // One _right press selects Hikaru, moves its MenuChara under the controller's _front
            // transform and plays index 0 of Hikaru's Introduce list, the single clip Boot put
            // there.
            var (fsm, controller) = CharacterScene(canSelectHikaru: true);

            TestScene.Press(Action(fsm, 0, "_right"));
            Assert.Equal(CharacterType.Hikaru, _holder.SelectedCharacter);
            Assert.Same(Host.Get<Transform>(controller, "_front"), Host.Get<MenuChara>(controller, "_hikaru").transform.parent);
            Assert.Same(Voice("_voiceConfigHikaru").Introduce[0], Source("_voiceSource").clip);

            // Submit follows the _next link, which CharacterScene named Music, and keeps the
            // selection.
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            Assert.Equal("Music", fsm.currentState.name);
            Assert.Equal(CharacterType.Hikaru, _holder.SelectedCharacter);
        }

        /// <summary>
        /// With Hikaru blocked, submit stays in CharacterSelectState and plays the NG one-shot on
        /// the SE source, while cancel follows _previous to Back. In the cancel case the assertion
        /// requires that no NG one-shot was played, so the right press alone must play none.
        /// </summary>
        [Theory]
        [InlineData(false, nameof(CharacterSelectState))]
        [InlineData(true, "Back")]
        public void BlockedCharacterPlaysNgAndCancelGoesBack(bool cancel, string expected)
        {
            var (fsm, _) = CharacterScene(canSelectHikaru: false);

            TestScene.Press(Action(fsm, 0, "_right"));
            TestScene.Press(cancel ? MornUGUIGlobal.I.InputCancel : MornUGUIGlobal.I.InputSubmit);

            Assert.Equal(expected, fsm.currentState.name);
            Assert.Equal(!cancel, Source("_seSource").OneShots.Any(s => s.clip == _ng));
        }

        [Fact]
        public void DownScrollsToTheNextSongAndSubmitGoesOn()
        {
            // Four songs, three panels with the centre at index 1, and the holder starting on
            // song0.
            var (fsm, songs) = MusicScene(4);
            var select = fsm.states[0].behaviours[1];

            // One down press, then six more ticks before the panels are read. After these, song1
            // is current, the panels sit at y 130, 0, -130 showing song0 to song2, and only the
            // centre frame is lit.
            TestScene.Press(Action(fsm, 0, "_down"), 6);

            Assert.Same(songs[1], _holder.LatestMusic);
            var panels = Host.Get<List<MusicPanel>>(select, "_musicPanels");
            Assert.Equal(new[] { 130f, 0f, -130f }, panels.Select(p => p.GetComponent<RectTransform>().anchoredPosition.y));
            Assert.Equal(new[] { "song0", "song1", "song2" }, panels.Select(p => Host.Get<TextMeshProUGUI>(p, "_titleText").text));
            Assert.Equal(new[] { false, true, false }, panels.Select(p => Host.Get<Image>(p, "_selectorFrame").enabled));
            // The preview must be song1's Preview clip, playing and looping on the BGM source.
            var preview = MornSoundSourceCtrl.I.GetSource(MornSoundSourceType.Bgm);
            Assert.True(preview.clip == songs[1].Preview && preview.isPlaying && preview.loop);

            TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            Assert.Equal("Difficulty", fsm.currentState.name);
        }

        [Fact]
        public void LockedSongShowsQuestionMarksAndRefusesSubmit()
        {
            // song0 is both the locked song and the one SetMusic starts on, so the row and the
            // centre panel both show ???.
            var (fsm, _) = MusicScene(3, locked: 0);
            var select = fsm.states[0].behaviours[1];

            Assert.Equal("???", Host.Get<TextMeshProUGUI>(Row(select), "_musicName").text);
            var centre = Host.Get<List<MusicPanel>>(select, "_musicPanels")[1];
            Assert.Equal("???", Host.Get<TextMeshProUGUI>(centre, "_titleText").text);

            // Submit on the locked song stays in Select. Here the NG clip goes onto the voice
            // source, not the SE source as on the character screen.
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            Assert.Equal("Select", fsm.currentState.name);
            Assert.Same(_ng, Source("_voiceSource").clip);
        }

        [Fact]
        public void LeftAndRightCycleTheDifficulty()
        {
            var (fsm, _) = MusicScene(3);

            // Starting from Easy, right goes Normal, Hard, then wraps to Easy, and left from Easy
            // wraps back to Hard: the select screen cycles through three values.
            foreach (var (key, expected) in new[]
                     {
                         ("_right", DifficultyType.Normal), ("_right", DifficultyType.Hard),
                         ("_right", DifficultyType.Easy), ("_left", DifficultyType.Hard),
                     })
            {
                TestScene.Press(Action(fsm, 0, key));
                Assert.Equal(expected, _holder.SelectedDifficulty);
            }

            // After the last step the row's difficulty text is HARD, the upper-case name of the
            // value.
            Assert.Equal("HARD", Host.Get<TextMeshProUGUI>(Row(fsm.states[0].behaviours[1]), "_difficulityImageText").text);
        }

        [Fact]
        public void HoldingDownRepeatsAfterAQuarterSecond()
        {
            var (fsm, songs) = MusicScene(4);
            var down = Action(fsm, 0, "_down");

            // Pressed and never released, so only the hold repeat can move the list past song1.
            down.Press();
            for (var i = 0; i < 20; i++) EngineLoop.Tick(); // a third of a second: only the first step
            Assert.Same(songs[1], _holder.LatestMusic);
            // The held key must step to song2 within 12 more ticks, so the second step falls after
            // tick 20 and by tick 32 of the hold.
            Assert.True(EngineLoop.TickUntil(() => _holder.LatestMusic == songs[2], 12));
        }

        [Fact]
        public void OptionTakesItsLink()
        {
            var (fsm, _) = MusicScene(3);

            // The _option action follows the _goOption link, named Option.
            TestScene.Press(Action(fsm, 0, "_option"));

            Assert.Equal("Option", fsm.currentState.name);
        }

        [Fact]
        public void DifficultyStepsWithinEasyToHardThenGoes()
        {
            var (fsm, _) = MusicScene(3);
            // Submit enters Difficulty, state index 1, so Action(fsm, 1, ...) below reads that
            // state's keys.
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            Assert.Equal("Difficulty", fsm.currentState.name);

            // Down goes Normal, then Hard, and stays at Hard on a third press (no wrap, unlike
            // left and right on the select screen). Up then goes back to Normal.
            foreach (var (key, expected) in new[]
                     {
                         ("_down", DifficultyType.Normal), ("_down", DifficultyType.Hard),
                         ("_down", DifficultyType.Hard), ("_up", DifficultyType.Normal),
                     })
            {
                TestScene.Press(Action(fsm, 1, key));
                Assert.Equal(expected, _holder.SelectedDifficulty);
            }

            // The select row's text follows the value chosen on the difficulty state.
            Assert.Equal("NORMAL", Host.Get<TextMeshProUGUI>(Row(fsm.states[0].behaviours[1]), "_difficulityImageText").text);
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);
            // Submit follows the difficulty state's _next to Game and plays index 0 of Daia's Go
            // list.
            Assert.Equal("Game", fsm.currentState.name);
            Assert.Same(Voice("_voiceConfigDaia").Go[0], Source("_voiceSource").clip);
        }

        [Theory]
        [InlineData(false, "_up")]
        [InlineData(true, "_down")]
        public void EasyIsTheTopAndTutorialsKeepTheirDifficulty(bool tutorial, string key)
        {
            // Starts directly in Difficulty. For an ordinary song, up at Easy is refused because
            // Easy is the top. For a tutorial song, even down leaves the difficulty at Easy.
            var (fsm, _) = MusicScene(3, tutorial: tutorial, start: "Difficulty");

            TestScene.Press(Action(fsm, 1, key));

            Assert.Equal(DifficultyType.Easy, _holder.SelectedDifficulty);
        }

        [Fact]
        public void HighSpeedAndTimingChangeAndAreSaved()
        {
            // items come back in the order highspeed, timing, so the first down moves from high
            // speed to timing.
            var fsm = OptionScene(out var items);

            // Right raises high speed to 1.5, down moves to timing, and left lowers timing to
            // -0.01. Both values already reach stored save data, and they are shown as x1.5 and
            // -10ms.
            TestScene.Press(Action(fsm, 0, "_right"));
            TestScene.Press(Action(fsm, 0, "_down"));
            TestScene.Press(Action(fsm, 0, "_left"));

            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            Assert.Equal((1.5f, -0.01f), (stored.HighSpeedRate, stored.TimingOffset));
            Assert.Equal(new[] { "x1.5", "-10ms" }, items.Select(i => Host.Get<TextMeshProUGUI>(i, "_textValue").text));
            // Cancel follows _previous back to Select.
            TestScene.Press(MornUGUIGlobal.I.InputCancel);
            Assert.Equal("Select", fsm.currentState.name);
        }

        [Theory]
        [InlineData(Category.highspeed, 5f, "_right")]
        [InlineData(Category.highspeed, 0.5f, "_left")]
        [InlineData(Category.timing, 2f, "_right")]
        [InlineData(Category.timing, -2f, "_left")]
        public void StepsPastTheLimitsAreRefused(Category category, float value, string key)
        {
            var fsm = OptionScene(out _);
            if (category == Category.timing)
            {
                // Timing is the second item, so focus moves there before the limit value is
                // written.
                TestScene.Press(Action(fsm, 0, "_down"));
                // The limit is written straight into the SaveManager's Current object, the same
                // object the option state steps.
                _save.TimingOffset = value;
            }
            else _save.HighSpeedRate = value;

            TestScene.Press(Action(fsm, 0, key));

            // Pairs checked: high speed 5 with right and 0.5 with left, timing 2 with right and -2
            // with left. Each step past these values leaves them unchanged.
            Assert.Equal(value, category == Category.timing ? _save.TimingOffset : _save.HighSpeedRate);
        }

        // ---- scenes

        private void Boot()
        {
            // A new world per scene keeps state from one test out of the next.
            Host.NewWorld();
            _root = Host.BootRoot();
            _holder = Host.Resolve<OnePlaySaveHolder>(_root);
            _save = Host.Resolve<SaveManager>(_root).Current;
            // Host.Set returns the clip it stored, so _ng is the very instance the game will play.
            _ng = Host.Set(MomottoGlobal.I, "_buttonNgClip", new AudioClip());
            // Each character gets exactly one Introduce clip, one Go clip and one key string, so
            // tests can compare index 0.
            foreach (var field in new[] { "_voiceConfigDaia", "_voiceConfigHikaru", "_voiceConfigSeika" })
            {
                var config = Voice(field);
                config.Introduce = new[] { new AudioClip() };
                config.Go = new[] { new AudioClip() };
                config.KeyIntroduce = new[] { new MornLocalizeString() };
            }
        }

        private (ArborFSM, CharacterSelectController) CharacterScene(bool canSelectHikaru)
        {
            Boot();
            // Builds a scene with CharacterSelectState alone as state 0. Its _next and _previous
            // links point at empty states named Music and Back.
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(CharacterSelectState));
            var state = fsm.states[0].behaviours[0];
            Host.Link(state, "_next", fsm.AddState("Music"));
            Host.Link(state, "_previous", fsm.AddState("Back"));
            Host.Set(state, "_canSelectDaia", true);
            Host.Set(state, "_canSelectHikaru", canSelectHikaru);
            Host.Set(state, "_canSelectSeika", true);
            var controller = TestScene.Child<CharacterSelectController>(scene, "Characters");
            // The three characters each get their own MenuChara child, and the three per-character
            // arrays below have length 3 to match.
            foreach (var field in new[] { "_daia", "_hikaru", "_seika" }) Host.Set(controller, field, TestScene.Child<MenuChara>(scene, field));
            Host.Set(controller, "_commentBases", new Sprite[3]);
            Host.Set(controller, "_gaugeOutsideImages", new Sprite[3]);
            Host.Set(controller, "_gaugeColors", new Color[3]);
            // Fill runs after every explicit Set. As Shared and Own describe, fields still unset
            // then take the scene's first component of their type.
            SceneBlanks.Fill(scene);
            // One tick lets the start state enter before any input.
            EngineLoop.Tick();
            return (fsm, controller);
        }

        /// <summary>
        /// Song list (preload + select) and difficulty states; three panels with the centre at 1, songs
        /// song0.. unlocked except the locked one.
        /// </summary>
        private (ArborFSM, MusicMemo[]) MusicScene(int count, int locked = -1, bool tutorial = false,
            string start = "Select")
        {
            Boot();
            // Songs are named song0 to song(count-1), and every one except index locked is
            // unlocked. The default of -1 locks none.
            var songs = Enumerable.Range(0, count).Select(i =>
            {
                var memo = ScriptableObject.CreateInstance<MusicMemo>();
                memo.name = "song" + i;
                memo.isTutorial = tutorial;
                memo.Preview = new AudioClip();
                // The key equals the memo name, which matches the titles the panel assertions
                // expect.
                Host.Set(memo, "key", new MornLocalizeString { Key = memo.name });
                if (i != locked) _save.Unlock(memo);
                return memo;
            }).ToArray();
            _holder.SetMusic(songs[0]);
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene);
            // Shared runs before any other child is added, so its text and image are the scene's
            // first ones.
            Shared(scene);
            // Select holds the preload action at behaviours[0] and MusicSelectState at [1]. Action
            // reads the last behaviour, so it gets MusicSelectState's keys.
            var select = fsm.AddState("Select", fsm.gameObject.AddComponent<MusicSelectPreloadAction>(),
                fsm.gameObject.AddComponent<MusicSelectState>());
            var difficulty = fsm.AddState("Difficulty", fsm.gameObject.AddComponent<MusicDifficulitySelectState>());
            var state = select.behaviours[1];
            Host.Link(state, "_next", difficulty);
            Host.Link(state, "_nextForTutorial", fsm.AddState("Tutorial"));
            Host.Link(state, "_previous", fsm.AddState("Back"));
            Host.Link(state, "_goOption", fsm.AddState("Option"));
            Host.Link(difficulty.behaviours[0], "_next", fsm.AddState("Game"));
            // Difficulty's _previous goes back to Select itself.
            Host.Link(difficulty.behaviours[0], "_previous", select);
            Host.Set(state, "_musicMemos", songs.ToList());
            Host.Set(state, "_centerIndex", 1);
            Host.Set(state, "_musicPanels", Enumerable.Range(0, 3).Select(i =>
            {
                var panel = TestScene.Child<MusicPanel>(scene, "Panel" + i);
                // y is 130 - 130·i, which gives 130, 0 and -130 for panels 0, 1 and 2.
                panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 130 - 130 * i);
                Own<TextMeshProUGUI>(panel, "_titleText");
                Own<Image>(panel, "_selectorFrame");
                return panel;
            }).ToList());
            var row = TestScene.Child<MusicSelectRow>(scene, "Row");
            Own<TextMeshProUGUI>(row, "_musicName");
            Own<TextMeshProUGUI>(row, "_difficulityImageText");
            // One sprite slot per enum value, so every clear type and rank has an index.
            Host.Set(row, "_clearTypeTextSprite", new Sprite[Enum.GetValues<MusicClearType>().Length]);
            Host.Set(row, "_clearRankSprite", new Sprite[Enum.GetValues<MusicRank>().Length]);
            SceneBlanks.Fill(scene);
            // start picks one of the states added above by name. The default Select runs the
            // preload first.
            fsm.startState = fsm.states.First(s => s.name == start);
            EngineLoop.Tick();
            return (fsm, songs);
        }

        private ArborFSM OptionScene(out MusicOptionItem[] items)
        {
            Boot();
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(MusicOptionState));
            Shared(scene);
            Host.Link(fsm.states[0].behaviours[0], "_previous", fsm.AddState("Select"));
            var controller = TestScene.Child<MusicOptionController>(scene, "Options");
            // Host.Set returns the array it stored, which becomes the out parameter.
            items = Host.Set(controller, "_items", new[] { Category.highspeed, Category.timing }.Select(c =>
            {
                var item = TestScene.Child<MusicOptionItem>(scene, c.ToString());
                Host.Set(item, "_category", c);
                Own<TextMeshProUGUI>(item, "_textValue");
                return item;
            }).ToArray());
            SceneBlanks.Fill(scene);
            EngineLoop.Tick();
            return fsm;
        }

        // ---- helpers

        private GirlVoiceConfig Voice(string field) => Host.Get<GirlVoiceConfig>(_root, field);

        /// <summary>
        /// The root field holds a component, and the AudioSource is read from that component's own
        /// _audioSource.
        /// </summary>
        private AudioSource Source(string field) =>
            Host.Get<AudioSource>(Host.Get<Component>(_root, field), "_audioSource");

        private static MusicSelectRow Row(object select) => Host.Get<MusicSelectRow>(select, "_curRow");

        /// <summary>
        /// Last() skips any preload action placed before the state's own behaviour.
        /// </summary>
        private static InputAction Action(ArborFSM fsm, int state, string field) =>
            Host.Get<InputActionReference>(fsm.states[state].behaviours.Last(), field).action;

        /// <summary>The text and image that fields not given their own share, as the scene's first ones.</summary>
        private static void Shared(GameObject scene)
        {
            TestScene.Child<TextMeshProUGUI>(scene, "SharedText");
            TestScene.Child<Image>(scene, "SharedImage");
        }

        /// <summary>Gives a component its own child for a field that would otherwise share the scene's first one.</summary>
        private static void Own<T>(Component owner, string field) where T : Component =>
            Host.Set(owner, field, TestScene.Child<T>(owner.gameObject, field));
    }
}
