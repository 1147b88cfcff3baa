/*
 * Tests for the cut scene and story scenes, driven through the state machine by ticking
 * EngineLoop. CutScene() builds a world with a localization table and a scene list, boots the root
 * scope, and wires a cut scene scene whose controller holds a video player and two texts. Info()
 * makes the CutSceneInfo to play, and Chain() adds the Init, Play and End states that play it.
 * Input goes through Press, and the checks cover subtitles, video frames, the read flag in the
 * save and the scene loaded at the end. The story test wires every story state to a scope's video
 * player, image and text, then checks texts, timing in ticks and the audio each state starts.
 */
using System.Collections.Generic;
using System.Linq;
using Arbor;
using Example;
using MomottoCrash;
using MomottoCrash.CutScene;
using MomottoCrash.Story;
using MornInput;
using MornLocalize;
using MornSave;
using MornScene;
using MornUGUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class CutSceneTests
    {
        /// <summary>
        /// Columns are key, jp, en, startFrame and endFrame. op_chapter1 has no text and only a
        /// start frame of 45, and serves as a chapter key in the first test. The start frame "x" of
        /// op_bad cannot be parsed. op1 and op2 are subtitles for frames 10 to 20 and 40 to 50.
        /// </summary>
        private const string Table = "key,jp,en,startFrame,endFrame\nop_chapter1,,,45,\nop_bad,,,x,\n" +
                                     "op1,字幕〜1,Sub〜1,10,20\nop2,字幕2,Sub 2,40,50";

        /// <summary>The cut scene scene: scope, controller with its video player and texts, and an empty state machine.</summary>
        private static (RootLifetimeScope root, ArborFSM fsm, CutSceneController controller, VideoPlayer video) CutScene()
        {
            Host.NewWorld();
            // The table and the scene list are set before BootRoot; "Menu" maps to the scene name
            // the first test expects to be loaded at the end.
            Host.Set(MornLocalizeGlobal.I, "_table", new TextAsset(Table));
            Host.Set(MornSceneGlobal.I, "_scenes", new List<MornSceneGlobal.Entry> { new() { Key = "Menu", SceneName = "010_Menu" } });
            var root = Host.BootRoot();
            // English, so subtitles are taken from the en column.
            Host.Resolve<SaveManager>(root).Current.Language = "en";
            var fsm = Host.Scene<CutSceneLifetimeScope>(out var scene);
            var controller = TestScene.Child<CutSceneController>(scene, "Controller");
            // The scope's controller and the controller's player and texts are wired by hand to
            // children created in the scene.
            Host.Set(scene.GetComponent<CutSceneLifetimeScope>(), "_Controller", controller);
            var video = Host.Set(controller, "_videoPlayer", TestScene.Child<VideoPlayer>(scene, "Video"));
            Host.Set<TMP_Text>(controller, "_frameText", TestScene.Child<TextMeshProUGUI>(scene, "Frame"));
            Host.Set<TMP_Text>(controller, "_subtitleText", TestScene.Child<TextMeshProUGUI>(scene, "Subtitle"));
            return (root, fsm, controller, video);
        }

        private static CutSceneInfo Info(string name, string[] chapters, string[] texts)
        {
            var info = ScriptableObject.CreateInstance<CutSceneInfo>();
            info.name = name;
            // Every info gets a 100-frame clip at 30 fps (about 3.33 s) and a read flag named
            // "Read" plus the info's name, such as ReadOP.
            Host.Set(info, "_video", new VideoClip { frameCount = 100, frameRate = 30 });
            Host.Set(info, "_chapterKeys", chapters.ToList());
            Host.Set(info, "_textKeys", texts.ToList());
            Host.Set(info, "_readSaveFlag", new MornSaveFlag($"Read{name}"));
            return info;
        }

        private static T Add<T>(ArborFSM fsm) where T : StateBehaviour => fsm.gameObject.AddComponent<T>();

        /// <summary>
        /// Releasing and ticking before pressing gives a release frame and then a press frame, so
        /// two calls in a row both count as new presses.
        /// </summary>
        private static void Press(InputAction action)
        {
            action.Release();
            EngineLoop.Tick();
            action.Press();
            EngineLoop.Tick();
        }

        /// <summary>Init loads the cut scene, Play plays it, End closes it.</summary>
        private static State Chain(ArborFSM fsm)
        {
            // Init is returned so a caller can link into the chain; when Chain adds a machine's
            // only states, Init is where it starts.
            var init = Add<CutSceneInitialState>(fsm);
            var play = Add<CutScenePlayState>(fsm);
            var state = fsm.AddState("Init", init);
            Host.Link(init, "_nextState", fsm.AddState("Play", play));
            Host.Link(play, "_nextState", fsm.AddState("End", Add<CutSceneEndState>(fsm)));
            return state;
        }

        [Fact]
        public void CutScenePlaysSubtitlesSkipsChaptersAndRunsItsCallback()
        {
            var (root, fsm, controller, video) = CutScene();
            var set = Add<CutSceneSetState>(fsm);
            var branch = Add<CutSceneBranchState>(fsm);
            // Set hands its info and scene choice to the service, and its Branch takes the normal
            // route into the chain.
            fsm.AddState("Set", set, branch);
            Host.Link(branch, "_normal", Chain(fsm));
            var info = Host.Set(set, "_cutSceneInfo", Info("OP", new[] { "op_chapter1" }, new[] { "op1", "op2" }));
            Host.Set(set, "_loadScene", true);
            Host.Set(set, "_sceneType", new MornSceneType("Menu"));
            SceneBlanks.Fill(fsm.transform.parent.gameObject);
            var subtitle = Host.Get<TMP_Text>(controller, "_subtitleText");
            var option = Host.Get<MornInputSolver>(root, "_inputSolver").GetAction("Option");
            var save = Host.Resolve<SaveManager>(root);

            EngineLoop.Tick();
            Assert.Same(info, Host.Resolve<CutSceneService>(root).CutSceneInfo);
            // Ticks run at 60 per second and the clip at 30 fps, so the video gains half a frame
            // per tick, which gives the one-frame ranges below. The table writes op1 with 〜 while
            // this waits for ～, so the shown text is expected to have the first replaced by the
            // second.
            Assert.True(EngineLoop.TickUntil(() => subtitle.text == "Sub～1", 60));
            Assert.InRange(video.frame, 10, 11);
            Assert.True(EngineLoop.TickUntil(() => subtitle.text == "", 60));
            Assert.InRange(video.frame, 21, 22);

            // Option jumps to the chapter's start frame 45; the frame text shows it and, since 45
            // lies in 40 to 50, op2's subtitle appears. The read flag is not set yet.
            Press(option);
            Assert.Equal(("Sub 2", "Frame: 45"), (subtitle.text, Host.Get<TMP_Text>(controller, "_frameText").text));
            Assert.InRange(video.frame, 45, 46);
            Assert.False(save.Current.IsRegistered(new MornSaveFlag("ReadOP")));
            // The end state's callback loads the menu, which unloads this scene.
            Press(option);
            // After the end, the read flag is in the file and the menu is the only loaded scene.
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            Assert.Contains("ReadOP", stored.SaveFlagList);
            Assert.Equal("010_Menu", SceneManager.LoadedScenes.Single());
        }

        [Fact]
        public void CutSceneWithoutInfoFallsBackToTheDebugOneAndSkipsEntriesItCannotRead()
        {
            var (root, fsm, controller, video) = CutScene();
            Chain(fsm);
            var debug = Host.Set(controller, "_debugCutScene", Info("Debug", new[] { "op_bad" }, new[] { "op_none", "op2" }));
            SceneBlanks.Fill(fsm.transform.parent.gameObject);

            // No set state runs here, so the service has no info and the controller's debug info
            // is used instead.
            Assert.True(EngineLoop.TickUntil(() => fsm.currentState?.name == "Play", 5));
            Assert.Same(debug, Host.Resolve<CutSceneService>(root).CutSceneInfo);
            // op_bad is dropped for its unparseable start frame and op_none for having no row,
            // each with an error that names the key in quotes.
            Assert.Contains(Debug.Errors, e => e.Contains("'op_bad'"));
            Assert.Contains(Debug.Errors, e => e.Contains("'op_none'"));
            // With no chapter left, Option skips to the end.
            Press(Host.Get<MornInputSolver>(root, "_inputSolver").GetAction("Option"));
            Assert.Equal(("End", false), (fsm.currentState.name, controller.IsPlaying));
            // Checked on the current save data only; the file is not read here.
            Assert.True(Host.Resolve<SaveManager>(root).Current.IsRegistered(new MornSaveFlag("ReadDebug")));
        }

        [Fact]
        public void CutSceneBranchTakesTheDebugRouteWhenSubmitIsPressedOnEntry()
        {
            var (root, fsm, _, _) = CutScene();
            var branch = Add<CutSceneBranchState>(fsm);
            fsm.AddState("Branch", branch);
            Host.Link(branch, "_normal", fsm.AddState("Normal"));
            Host.Link(branch, "_debug", fsm.AddState("Debug"));
            SceneBlanks.Fill(fsm.transform.parent.gameObject);
            // Submit is held before the first tick, so the branch sees it on entry and takes its
            // _debug link.
            Host.Get<MornInputSolver>(root, "_inputSolver").GetAction("Submit").Press();

            EngineLoop.Tick();

            Assert.Equal("Debug", fsm.currentState.name);
        }

        [Fact]
        public void StorySequenceShowsTextWaitsItsFramesPlaysItsClipsAndSkipsOnSubmit()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var fsm = Host.Scene<StoryLifetimeScope>(out var scene);
            var scope = scene.GetComponent<StoryLifetimeScope>();
            var video = Host.Set(scope, "_videoPlayer", TestScene.Child<VideoPlayer>(scene, "Video"));
            var image = Host.Set(scope, "_videoImage", TestScene.Child<RawImage>(scene, "Image"));
            var text = Host.Set(scope, "_text", TestScene.Child<TextMeshProUGUI>(scene, "Text"));
            var cut = Add<StoryCutStartState>(fsm);
            var setText = Add<StorySetTextState>(fsm);
            var skip = Add<StorySkipState>(fsm);
            var wait = Add<StoryWaitState>(fsm);
            var bgm = Add<StoryPlayBgmState>(fsm);
            var se = Add<StoryPlaySeState>(fsm);
            var voice = Add<StoryPlayVoiceState>(fsm);
            var playVideo = Add<StoryPlayVideoState>(fsm);
            fsm.AddState("Cut", cut);
            Host.Link(cut, "_next", fsm.AddState("Text", setText, skip));
            Host.Link(skip, "_next", fsm.AddState("Wait", wait));
            Host.Link(wait, "_next", fsm.AddState("Clips", bgm, se, voice, playVideo));
            // Cut shows Hello and lasts 24 story frames; Text shows Next for up to 48 frames, but
            // its Skip leaves on Submit; Wait lasts 12.
            Host.Set(cut, "_message", "Hello");
            Host.Set(cut, "_waitFrame", 24);
            Host.Set(setText, "_message", "Next");
            Host.Set(setText, "_frameEnd", 48);
            Host.Set(wait, "_frameEnd", 12);
            var clips = new[] { "bgm", "se", "voice", "bgm2", "se2", "voice2" }.Select(n => new AudioClip { name = n }).ToArray();
            var (cutVideo, video2) = (new VideoClip(), new VideoClip());
            // Cut plays the first clip of each kind and the Clips state the second; the voice
            // state keeps its clip in a field named _se.
            foreach (var (target, field, clip) in new (object, string, Object)[]
                     {
                         (cut, "_bgmClip", clips[0]), (cut, "_seClip", clips[1]), (cut, "_voiceClip", clips[2]), (cut, "_videoClip", cutVideo),
                         (bgm, "_bgm", clips[3]), (se, "_se", clips[4]), (voice, "_se", clips[5]), (playVideo, "_videoClip", video2),
                     })
            {
                Host.Set(target, field, clip);
            }

            SceneBlanks.Fill(scene);
            // Black beforehand, so white after the first tick shows that the cut state set the
            // image colour.
            image.color = Color.black;
            // Reads the AudioSource through which a root audio service plays.
            AudioSource Source<T>() => Host.Get<AudioSource>(Host.Resolve<T>(root), "_audioSource");

            EngineLoop.Tick();
            Assert.Equal(("Hello", Color.white, cutVideo, true), (text.text, image.color, video.clip, video.isPlaying));
            Assert.Equal((clips[0], true), (Source<CommonBgmSource>().clip, Source<CommonBgmSource>().isPlaying));
            // The SE goes out as a one-shot at volume 1.
            Assert.Contains((clips[1], 1f), Source<CommonSeSource>().OneShots);
            Assert.Equal(clips[2], Source<CommonVoiceSource>().clip);
            // 24 frames of the story at 24 per second take 60 game frames.
            for (var i = 0; i < 59; i++) EngineLoop.Tick();
            // After 59 ticks the cut is still running; the 60th tick ends it.
            Assert.Equal("Cut", fsm.currentState.name);
            EngineLoop.Tick();
            Assert.Equal(("Text", "Next"), (fsm.currentState.name, text.text));

            Press(MornUGUIGlobal.I.InputSubmit);
            // Submit on Text goes straight to Wait and leaves the text as it was.
            Assert.Equal(("Wait", "Next"), (fsm.currentState.name, text.text));
            // Wait's 12 frames at 24 per second take 30 ticks; the limit of 31 leaves one tick of
            // slack.
            Assert.True(EngineLoop.TickUntil(() => fsm.currentState.name == "Clips", 31));
            // The second movie on the same player starts from its beginning.
            Assert.Equal((clips[3], video2, 0d), (Source<CommonBgmSource>().clip, video.clip, video.time));
            Assert.Contains((clips[4], 1f), Source<CommonSeSource>().OneShots);
            Assert.Equal(clips[5], Source<CommonVoiceSource>().clip);
        }
    }
}
