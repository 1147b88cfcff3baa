/*
 * Runs menu-scene state behaviours inside a scene made by Host.Scene<MenuLifetimeScope>. Tests add
 * states to its Arbor state machine, link exits by field name, fill the remaining blanks, and tick
 * frames. They watch the current state, the root's screen fade image, the video player and the
 * voice source. The frame counts in the asserts match a 0.5 s clip ending near frame 30 and a 1 s
 * wait near frame 60. MainMenu builds a five-item main menu whose cursor starts at the index kept
 * in the run holder.
 */
using System;
using System.Linq;
using Arbor;
using Example;
using MomottoCrash;
using MornScreenFade;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuEntryFadesInPlaysTheTitleCallAndFadesOut()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var holder = Host.Resolve<OnePlaySaveHolder>(root);
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene);
            // Start sets up the background and then moves on to Load.
            var start = State(fsm, "Start", typeof(MenuStartState), typeof(MenuBackgroundSetState));
            var load = State(fsm, "Load", typeof(LoadVideoAndLatestSceneState));
            var title = State(fsm, "Title", typeof(TitleCallFlagOnState), typeof(PlayRandomAudioProcess));
            var end = State(fsm, "End", typeof(MenuEndState));
            var done = fsm.AddState("Done");
            Host.Link(start.behaviours[0], "_menuStateLink", load);
            Host.Link(load.behaviours[0], "_onStartTitle", title);
            Host.Link(title.behaviours[1], "_next", end);
            Host.Link(end.behaviours[0], "_menuStateLink", done);
            Host.Set(title.behaviours[1], "_isTitleCall", true);
            // The single 0.5 s clip is the title call; the returned array's first element is kept
            // to compare against the voice source.
            var call = Host.Set(title.behaviours[1], "_normalClips", new[] { new AudioClip { length = 0.5f } })[0];
            SceneBlanks.Fill(scene);
            var fade = FadeImage(root);
            var video = Host.Get<VideoPlayer>(load.behaviours[0], "_videoPlayer");
            var voice = Host.Get<AudioSource>(title.behaviours[1], "_voiceSource");
            var background = Host.Get<MenuBackground>(scene.GetComponent<MenuLifetimeScope>(), "_menuBackground");

            // Title must be reached within 10 frames; it then has up to 60 frames to finish its
            // 0.5 s clip.
            Assert.True(EngineLoop.TickUntil(() => fsm.currentState == title, 10));
            EngineLoop.TickUntil(() => fsm.currentState != title, 60);
            Assert.Same(end, fsm.currentState);
            Assert.Equal(0f, fade.color.a); // cleared while the menu ran on
            Assert.True(video.isPrepared && video.isPlaying);
            Assert.Same(call, voice.clip);
            Assert.False(holder.NeedTitleCall); // set on entry, consumed by the call
            // The music-select background stays fully transparent on a title entry.
            Assert.Equal(0f, Host.Get<SpriteRenderer>(background, "_musicSelectBg").color.a);

            // The end state fades the screen to full black before changing to Done.
            Assert.True(EngineLoop.TickUntil(() => fsm.currentState == done, 30));
            Assert.Equal(1f, fade.color.a);
        }

        [Theory]
        [InlineData(GameMode.FreePlay, "Music")]
        [InlineData(GameMode.Story, "Music")]
        [InlineData(GameMode.None, "Title")]
        public void EntrySkipsTheTitleInFreePlayAndStory(GameMode mode, string expected)
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            Host.Resolve<OnePlaySaveHolder>(root).CurrentGameMode = mode;
            // Passing a behaviour type makes the scene's state 0 hold that behaviour, which tests
            // reach as states[0].behaviours[0].
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(LoadVideoAndLatestSceneState));
            Host.Link(fsm.states[0].behaviours[0], "_onStartTitle", fsm.AddState("Title"));
            Host.Link(fsm.states[0].behaviours[0], "_onStartMusicSelect", fsm.AddState("Music"));
            SceneBlanks.Fill(scene);

            // Two ticks are enough for the load state to choose its exit.
            EngineLoop.Tick();
            EngineLoop.Tick();

            Assert.Equal(expected, fsm.currentState.name);
        }

        /// <summary>
        /// Rows: an ordinary voice; a title call that was asked for; and a title call nobody asked
        /// for, which stays silent.
        /// </summary>
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, true)]
        [InlineData(true, false)]
        public void RandomVoiceEndsWhenItsClipHasPlayed(bool isTitleCall, bool needTitleCall)
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var holder = Host.Resolve<OnePlaySaveHolder>(root);
            holder.NeedTitleCall = needTitleCall;
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(PlayRandomAudioProcess));
            var process = fsm.states[0].behaviours[0];
            Host.Link(process, "_next", fsm.AddState("Next"));
            Host.Set(process, "_isTitleCall", isTitleCall);
            var clip = Host.Set(process, "_normalClips", new[] { new AudioClip { length = 0.5f } })[0];
            SceneBlanks.Fill(scene);
            var voice = Host.Get<AudioSource>(process, "_voiceSource");
            var plays = !isTitleCall || needTitleCall;

            // The clip lasts 0.5 s; a title call nobody asked for is a silent 1 s wait instead.
            var frames = plays ? 30 : 60;
            // Two frames short of the expected end, the process must still be in its state.
            for (var i = 0; i < frames - 2; i++) EngineLoop.Tick();
            Assert.Same(fsm.states[0], fsm.currentState);

            // It must then leave within four more ticks.
            Assert.True(EngineLoop.TickUntil(() => fsm.currentState.name == "Next", 4));
            Assert.Same(plays ? clip : null, voice.clip);
            // A title call consumes NeedTitleCall; an ordinary voice leaves it as it was.
            Assert.Equal(needTitleCall && !isTitleCall, holder.NeedTitleCall);
        }

        /// <summary>
        /// A reward at level 1 counts as reached, so it plays; one at level 2 does not.
        /// </summary>
        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void OpeningMovieOfAReachedLevelPlaysToItsEnd(int level, bool plays)
        {
            Host.NewWorld();
            Host.BootRoot();
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(MomottoPlayRandomVideoProcess));
            var process = fsm.states[0].behaviours[0];
            Host.Link(process, "_next", fsm.AddState("Next"));
            SceneBlanks.Fill(scene);
            // Thirty frames make this the 1 s movie the comment below refers to.
            var movie = new VideoClip { frameCount = 30 };
            var config = Host.Get<CharacterAffinityPointConfig>(process, "_characterAffinityPointConfig");
            config.OpMovieHikaru.Add(new CharacterAffinityPointConfig.RewardOpeningMovie { level = level, clip = movie });
            var video = Host.Get<VideoPlayer>(process, "_videoPlayer");

            // The 1 s movie of a level the character has reached plays to its end; with none the process ends at once.
            var frames = 0;
            // ++frames > 0 is always true; it only counts the ticks until Next is reached.
            Assert.True(EngineLoop.TickUntil(() => ++frames > 0 && fsm.currentState?.name == "Next", 90));
            // A played movie takes 60 to 64 frames; with no movie the state ends within three.
            Assert.InRange(frames, plays ? 60 : 1, plays ? 64 : 3);
            Assert.Same(plays ? movie : null, video.clip);
        }

        [Fact]
        public void EndStateWaitsForTheFade()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(MenuEndState));
            Host.Link(fsm.states[0].behaviours[0], "_menuStateLink", fsm.AddState("Next"));
            SceneBlanks.Fill(scene);
            var fade = FadeImage(root);
            // The fade starts fully clear, so its progress can be measured.
            fade.color = new Color(0, 0, 0, 0);

            for (var i = 0; i < 15; i++) EngineLoop.Tick();
            Assert.Same(fsm.states[0], fsm.currentState);
            // After 15 frames the fade is partway, between half and not quite full, and the state
            // still waits.
            Assert.InRange(fade.color.a, 0.5f, 0.99f);

            Assert.True(EngineLoop.TickUntil(() => fsm.currentState.name == "Next", 10));
            // The state leaves only once the fade is fully opaque.
            Assert.Equal(1f, fade.color.a);
        }

        [Fact]
        public void DownDownSubmitOpensThePanelGallery()
        {
            // The cursor starts at item 0, Story.
            var (fsm, holder) = MainMenu(0);

            TestScene.Press(Action(fsm, "_down"));
            TestScene.Press(Action(fsm, "_down"));
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);

            Assert.Equal("Panel", fsm.currentState.name);
            // The chosen index is written back to the holder for the next visit.
            Assert.Equal(2, holder.LatestSelectMainmenuIndex);
        }

        [Theory]
        [InlineData(0, "_up", "Story")]
        [InlineData(4, "_down", "Exit")]
        public void CursorStopsAtTheEnds(int restored, string key, string expected)
        {
            // Item 0 is the first entry and item 4 the last, so the key pushes the cursor past an
            // end.
            var (fsm, holder) = MainMenu(restored);

            TestScene.Press(Action(fsm, key));
            TestScene.Press(MornUGUIGlobal.I.InputSubmit);

            Assert.Equal(expected, fsm.currentState.name);
            // The cursor stops at the end, so the stored index is unchanged.
            Assert.Equal(restored, holder.LatestSelectMainmenuIndex);
        }

        /// <summary>
        /// None falls back to the free-play banner, like FreePlay.
        /// </summary>
        [Theory]
        [InlineData(GameMode.None, "None", "_freeBanner")]
        [InlineData(GameMode.Story, "Story", "_storyBanner")]
        [InlineData(GameMode.FreePlay, "FreePlay", "_freeBanner")]
        public void ModeIsSetBranchedAndBannered(GameMode mode, string expected, string banner)
        {
            Host.NewWorld();
            var holder = Host.Resolve<OnePlaySaveHolder>(Host.BootRoot());
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene);
            var set = State(fsm, "Set", typeof(SetGameModeState), typeof(GameModeBranchState));
            foreach (var link in new[] { "None", "Story", "FreePlay" })
                Host.Link(set.behaviours[1], "_" + char.ToLower(link[0]) + link[1..], fsm.AddState(link));
            Host.Set(set.behaviours[0], "_gameMode", mode);
            var screen = new GameObject("NextScreen");
            screen.transform.SetParent(scene.transform);
            var changer = screen.AddComponent<MenuBannerChanger>();
            // The banner screen stays inactive until the mode is set, so its banner is chosen only
            // when it is turned on.
            screen.SetActive(false);
            SceneBlanks.Fill(scene);

            EngineLoop.Tick();
            Assert.Equal(mode, holder.CurrentGameMode);
            Assert.Equal(expected, fsm.currentState.name);

            // The next screen's banner reads the mode.
            screen.SetActive(true);
            EngineLoop.Tick();
            Assert.Same(Host.Get<Sprite>(changer, banner), Host.Get<Image>(changer, "_banner").sprite);
        }

        /// <summary>
        /// Builds a main menu with five items and starts its cursor at restoredIndex.
        /// </summary>
        private static (ArborFSM, OnePlaySaveHolder) MainMenu(int restoredIndex)
        {
            Host.NewWorld();
            var holder = Host.Resolve<OnePlaySaveHolder>(Host.BootRoot());
            holder.LatestSelectMainmenuIndex = restoredIndex;
            var fsm = Host.Scene<MenuLifetimeScope>(out var scene, typeof(MainManuState));
            // Each link names its target state, for example _story gives Story and _exit gives
            // Exit.
            foreach (var link in new[] { "_story", "_free", "_panel", "_option", "_exit" })
                Host.Link(fsm.states[0].behaviours[0], link, fsm.AddState(char.ToUpper(link[1]) + link[2..]));
            var controller = new GameObject("Menu").AddComponent<MainMenuController>();
            controller.transform.SetParent(scene.transform);
            Host.Set(controller, "_items", Enumerable.Range(0, 5).Select(i =>
            {
                var item = new GameObject("Item" + i).AddComponent<MainMenuItem>();
                item.transform.SetParent(scene.transform);
                return item;
            }).ToArray());
            SceneBlanks.Fill(scene);
            // One tick lets the menu start and take the restored cursor index before any key is
            // pressed.
            EngineLoop.Tick();
            return (fsm, holder);
        }

        /// <summary>
        /// Adds each behaviour type as a component on the state machine's object and puts them all
        /// in one new state, in the given order.
        /// </summary>
        private static State State(ArborFSM fsm, string name, params Type[] behaviours) =>
            fsm.AddState(name, behaviours.Select(t => (StateBehaviour)fsm.gameObject.AddComponent(t)).ToArray());

        /// <summary>
        /// The fade image inside the root's screen fade, whose alpha shows how far the fade has
        /// gone.
        /// </summary>
        private static Image FadeImage(RootLifetimeScope root) =>
            Host.Get<Image>(Host.Get<MornScreenFadeImage>(root, "_screenFade"), "_image");

        /// <summary>
        /// Reads an input action from the first behaviour of state 0, as MainMenu sets it up.
        /// </summary>
        private static InputAction Action(ArborFSM fsm, string field) =>
            Host.Get<InputActionReference>(fsm.states[0].behaviours[0], field).action;
    }
}
