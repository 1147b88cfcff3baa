/*
 * Builds the map scene in code and drives its Arbor state behaviours frame by frame. MapScene
 * creates three characters, each with a list of steps ending on one shared boss step. It wires all
 * of this into the scene's MapService and returns a Map bundle that tests add states to. Each test
 * links state exits by field name, then calls Fill, which fills the remaining blanks and sets up
 * and down links along each list. It then seeds save data and ticks the engine loop. Assertions
 * read the stored save, the OnePlaySaveHolder run data, the cut-scene service, the cameras and the
 * UI texts.
 */
using System.Collections.Generic;
using System.Linq;
using Arbor;
using Example;
using MomottoCrash;
using MomottoCrash.CutScene;
using MomottoCrash.Map;
using MomottoCrash.Story;
using MornInput;
using MornLocalize;
using MornSave;
using MornScene;
using MornUGUI;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MapTests
    {
        /// <summary>The map scene: three characters, each with a chain of steps (i up to i+1) ending in the
        /// shared boss step, and one state machine the test fills with states.</summary>
        private sealed class Map
        {
            /// <summary>
            /// Boot root scope; it holds the save manager, the run holder, the cut-scene service
            /// and the input solver used by Press and Release.
            /// </summary>
            public RootLifetimeScope Root;
            public GameObject Scene;
            public ArborFSM Fsm;
            public MapLifetimeScope.MapService S;
            public SaveData Save;
            public OnePlaySaveHolder Holder;
            /// <summary>
            /// One map character per character type, created as children of the scene.
            /// </summary>
            public Dictionary<CharacterType, MapCharaMono> Chara = new();
            /// <summary>
            /// Per character, steps 0 to n-1 of its own type followed by the same shared boss
            /// object at index n.
            /// </summary>
            public Dictionary<CharacterType, List<MapStepMono>> Steps = new();
            public CinemachineCamera Normal, Focus;
            public TMP_Text FrameText, TutorialText;

            /// <summary>
            /// Behaviours go on the state machine's own GameObject so that its states can hold
            /// them.
            /// </summary>
            public T Add<T>() where T : StateBehaviour => Fsm.gameObject.AddComponent<T>();

            public State State(string name, params StateBehaviour[] behaviours) => Fsm.AddState(name, behaviours);

            /// <summary>
            /// Index i below the step count is the character's own step; the index equal to the
            /// count is the boss step.
            /// </summary>
            public MapStepMono Step(CharacterType c, int i) => Steps[c][i];

            /// <summary>
            /// Pressed actions stay held across ticks until Release is called, which the
            /// hold-to-repeat test relies on.
            /// </summary>
            public void Press(string action) => Host.Get<MornInputSolver>(Root, "_inputSolver").GetAction(action).Press();

            public void Release(string action) => Host.Get<MornInputSolver>(Root, "_inputSolver").GetAction(action).Release();
        }

        /// <summary>
        /// With the default of 2, each list holds Seika0, Seika1 and so on, then the boss step
        /// Other2.
        /// </summary>
        private static Map MapScene(int steps = 2)
        {
            Host.NewWorld();
            // Steam init is made to succeed so that unlocked achievements are recorded in
            // SteamUserStats for the asserts.
            Steamworks.SteamAPI.InitSucceeds = true;
            // The keys Logo, Map and Menu resolve to the scene names that the tests expect in
            // SceneManager.LoadedScenes.
            Host.Set(MornSceneGlobal.I, "_scenes", new List<MornSceneGlobal.Entry>
            {
                new() { Key = "Logo", SceneName = "000_Logo" }, new() { Key = "Map", SceneName = "020_Map" },
                new() { Key = "Menu", SceneName = "010_Menu" },
            });
            // Only two keys exist, with jp and en columns; the tutorial test sets the language to
            // en and expects Question and Answer.
            Host.Set(MornLocalizeGlobal.I, "_table", new TextAsset("key,jp,en\nDaiaQ,問,Question\nDaiaA,答,Answer"));
            var m = new Map { Root = Host.BootRoot() };
            m.Save = Host.Resolve<SaveManager>(m.Root).Current;
            m.Holder = Host.Resolve<OnePlaySaveHolder>(m.Root);
            m.Fsm = Host.Scene<MapLifetimeScope>(out m.Scene);
            m.S = Host.Get<MapLifetimeScope.MapService>(m.Scene.GetComponent<MapLifetimeScope>(), "_mapService");
            // The boss step is created first with type Other and index equal to the step count, so
            // its clear flag is ClearOther2 by default.
            var boss = NewStep(m.Scene, MapStepType.Other, steps);
            foreach (var c in new[] { CharacterType.Seika, CharacterType.Hikaru, CharacterType.Daia })
            {
                m.Chara[c] = TestScene.Child<MapCharaMono>(m.Scene, c.ToString());
                Host.Set(m.Chara[c], "_charaType", c);
                // Seika and Hikaru map to their own step types; any other character, here only
                // Daia, falls through to MapStepType.Daia.
                var type = c switch { CharacterType.Seika => MapStepType.Seika, CharacterType.Hikaru => MapStepType.Hikaru, _ => MapStepType.Daia };
                // Append puts the same boss instance at the end of all three lists, so clearing it
                // once affects every character.
                m.Steps[c] = Enumerable.Range(0, steps).Select(i => NewStep(m.Scene, type, i)).Append(boss).ToList();
            }

            (m.S.Seika, m.S.Hikaru, m.S.Daia) = (m.Chara[CharacterType.Seika], m.Chara[CharacterType.Hikaru], m.Chara[CharacterType.Daia]);
            (m.S.SeikaSteps, m.S.HikaruSteps, m.S.DaiaSteps, m.S.BossStep) =
                (m.Steps[CharacterType.Seika], m.Steps[CharacterType.Hikaru], m.Steps[CharacterType.Daia], boss);
            m.S.MenuScene = new MornSceneType("Menu");
            // The normal camera doubles as the service camera whose Follow target the tests check;
            // the focus camera stays separate.
            m.S.Camera = m.Normal = TestScene.Child<CinemachineCamera>(m.Scene, "Normal");
            m.Focus = TestScene.Child<CinemachineCamera>(m.Scene, "Focus");
            m.S.Frame = TestScene.Child<MapFrameUI>(m.Scene, "Frame");
            // Host.Set returns the value it stored, so the frame label is kept for checking the
            // shown title.
            m.FrameText = Host.Set<TMP_Text>(m.S.Frame, "_text", TestScene.Child<TextMeshProUGUI>(m.Scene, "FrameText"));
            m.S.TutorialDaia1 = new MornLocalizeString { StringType = MornLocalizeStringType.Localized, Key = "DaiaQ" };
            m.S.TutorialDaia2 = new MornLocalizeString { StringType = MornLocalizeStringType.Localized, Key = "DaiaA" };
            var ui = TestScene.Child<MapTutorialUI>(m.Scene, "Tutorial");
            m.TutorialText = Host.Set<TMP_Text>(ui, "_text", TestScene.Child<TextMeshProUGUI>(m.Scene, "TutorialText"));
            TestScene.Child<MapCharaStand>(m.Scene, "Stand");
            return m;
        }

        /// <summary>Fills the blanks as the scene file would, then sets the step links (and no tutorials).</summary>
        private static void Fill(Map m)
        {
            SceneBlanks.Fill(m.Scene);
            foreach (var list in m.Steps.Values)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    // Clears any direction links and tutorial song that the blank fill put in, so
                    // only the links below exist; a test that needs a tutorial song sets it after
                    // Fill.
                    foreach (var f in new[] { "_upStep", "_rightStep", "_leftStep", "_downStep", "_tutorialMusicMemo" }) Host.Set<object>(list[i], f, null);
                    // Each step links up to the next entry, so the last own step leads up to the
                    // boss step.
                    if (i + 1 < list.Count) Link(list[i], "U", list[i + 1]);
                    // The boss step gets no down link, since it sits in all three lists and has no
                    // single step below it.
                    if (i > 0 && list[i] != m.S.BossStep) Link(list[i], "D", list[i - 1]);
                }
            }
        }

        /// <summary>
        /// Sets both the arrow flag, such as _dirU, and the target step for that direction.
        /// </summary>
        private static void Link(MapStepMono from, string dir, MapStepMono to)
        {
            Host.Set(from, $"_dir{dir}", true);
            Host.Set(from, dir == "U" ? "_upStep" : "_downStep", to);
        }

        /// <summary>
        /// Creates a step whose name and flags come from its type and index.
        /// </summary>
        private static MapStepMono NewStep(GameObject scene, MapStepType type, int index)
        {
            var step = TestScene.Child<MapStepMono>(scene, $"{type}{index}");
            // X is the type's enum value and Y the index, so each type's steps form one column and
            // the test can compare positions.
            step.transform.position = new Vector3((int)type, index, 0);
            Host.Set(step, "_stepType", type);
            Host.Set(step, "_index", index);
            // For Seika step 0 this gives ClearSeika0 and OpenSeika0, the names the stored flag
            // list is checked against.
            Host.Set(step, "_clearFlag", new MornSaveFlag($"Clear{type}{index}"));
            Host.Set(step, "_openFlag", new MornSaveFlag($"Open{type}{index}"));
            // The arrows sit under their parent, so a step off focus hides them.
            var arrows = Host.Set(step, "_dirParent", new GameObject("Arrows"));
            arrows.transform.SetParent(step.transform);
            foreach (var d in "URLD") Host.Set(step, $"_dir{d}Obj", new GameObject(d.ToString())).transform.SetParent(arrows.transform);
            var info = Host.Set(step, "_cutSceneInfo", ScriptableObject.CreateInstance<CutSceneInfo>());
            // The title key is left unlocalized, and the frame is expected to show it as the text
            // Title plus type and index.
            Host.Set(info, "_titleKey", new MornLocalizeString { Key = $"Title {type}{index}" });
            Host.Set(info, "_readSaveFlag", new MornSaveFlag($"Read{type}{index}"));
            Host.Set(step, "_cutSceneEndInfo", ScriptableObject.CreateInstance<CutSceneInfo>());
            return step;
        }

        /// <summary>
        /// Rows: OP unseen plays the OP; seen but no clear goes to None; a clear reloads the map; a
        /// clear whose cut scene is the last movie goes back to the logo.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, "CutScene", null)]
        [InlineData(true, false, false, "None", null)]
        [InlineData(true, true, false, "CutScene", "020_Map")]
        [InlineData(true, true, true, "CutScene", "000_Logo")]
        public void MapEntryPlaysTheOpeningOrClearCutSceneAndUnlocksAchievements(bool opSeen, bool cleared, bool last,
            string state, string loads)
        {
            var m = MapScene();
            var branch = m.Add<MapInitBranchState>();
            m.State("Branch", branch);
            Host.Set(branch, "_op", new MornSaveFlag("OP"));
            var op = Host.Set(branch, "_opCutScene", ScriptableObject.CreateInstance<CutSceneInfo>());
            Host.Set(branch, "_logoType", new MornSceneType("Logo"));
            Host.Set(branch, "_sceneType", new MornSceneType("Map"));
            Host.Link(branch, "_cutSceneState", m.State("CutScene"));
            Host.Link(branch, "_noneState", m.State("None"));
            // Only Daia step 0 is cleared below, so only its achievement may unlock, and only when
            // the opening has been seen.
            Host.Set(m.Step(CharacterType.Daia, 0), "_achievementType", AchievementType.Steam_momo_000);
            Host.Set(m.Step(CharacterType.Daia, 1), "_achievementType", AchievementType.Steam_momo_001);
            Fill(m);
            if (opSeen) m.Save.RegisterFlag(new MornSaveFlag("OP"));
            m.Save.MapData.ClearStep(MapStepType.Daia, 0);
            var clear = ScriptableObject.CreateInstance<CutSceneInfo>();
            Host.Set(clear, "_isLastMovie", last);
            (m.Holder.MapClearFlag, m.Holder.ClearCutSceneInfo, m.Holder.CurrentGameMode) = (cleared, clear, GameMode.Story);

            EngineLoop.Tick();
            EngineLoop.Tick();

            var service = Host.Resolve<CutSceneService>(m.Root);
            Assert.Equal(state, m.Fsm.currentState.name);
            // Expected cut scene: the OP when it is unseen, else the clear info after a clear,
            // else none.
            Assert.Same(!opSeen ? op : cleared ? clear : null, service.CutSceneInfo);
            Assert.Equal(opSeen ? new[] { "Steam_momo_000" } : new string[0], Steamworks.SteamUserStats.Achievements);
            // The clear cut scene is taken from the holder only when it is actually played, that
            // is when OP is seen and the map was cleared.
            Assert.Equal(opSeen && cleared, m.Holder.ClearCutSceneInfo == null);
            // Ending the cut scene loads the scene chosen on entry; in the None row nothing is
            // loaded.
            service.OnEnd();
            Assert.Equal(loads, SceneManager.LoadedScenes.LastOrDefault());
            // Only the last movie resets the game mode to None.
            Assert.Equal(last ? GameMode.None : GameMode.Story, m.Holder.CurrentGameMode);
        }

        [Fact]
        public void MapRestoresTheStepsRevealsNewOnesAndFocusesTheLastCharacter()
        {
            var m = MapScene();
            // behaviours[1] is the MapClearState, which owns the cameras and the next-state link.
            var init = m.State("Init", m.Add<MapInitialState>(), m.Add<MapClearState>());
            Host.Set(init.behaviours[1], "_normalCamera", m.Normal);
            Host.Set(init.behaviours[1], "_focusCamera", m.Focus);
            var lastBranch = m.Add<MapLastBranchState>();
            Host.Link(init.behaviours[1], "_nextState", m.State("Last", lastBranch));
            Host.Link(lastBranch, "_last", m.State("Boss"));
            var charaBranch = m.Add<MapCharaBranchState>();
            Host.Link(lastBranch, "_normal", m.State("CharaBranch", charaBranch));
            Host.Link(charaBranch, "_seikaState", m.State("Seika"));
            Host.Link(charaBranch, "_hikaruState", m.State("Hikaru"));
            Host.Link(charaBranch, "_daiaState", m.State("Daia"));
            Fill(m);
            var hikaru0 = m.Step(CharacterType.Hikaru, 0);
            // Hikaru step 0 plays its clear animation, during which Hikaru is hidden and the focus
            // camera is on.
            hikaru0.NeedClearAnim = true;
            m.Save.MapData.ClearStep(MapStepType.Seika, 0);
            // Seika step 0's clear flag is already saved, while Hikaru step 0 is cleared only in
            // the map data, so the restore writes the rest.
            m.Save.RegisterFlag(new MornSaveFlag("ClearSeika0"));
            m.Save.MapData.ClearStep(MapStepType.Hikaru, 0);
            (m.Save.MapData.LastSeikaStep, m.Save.MapData.LastHikaruStep, m.Save.MapData.LastFocusChara) = (9, 1, CharacterType.Hikaru);

            EngineLoop.Tick();
            Assert.False(m.Chara[CharacterType.Hikaru].gameObject.activeSelf);
            Assert.Equal((false, true), (m.Normal.enabled, m.Focus.enabled));
            // The clear animation runs before the chain reaches Hikaru's state, so up to 1200
            // frames are allowed.
            Assert.True(EngineLoop.TickUntil(() => m.Fsm.currentState.name == "Hikaru", 1200));

            // Seika's saved step is past her list and lands on its last entry (the boss step).
            Assert.Same(m.S.BossStep, m.Chara[CharacterType.Seika].CurrentStep);
            Assert.Equal(m.Step(CharacterType.Hikaru, 1).transform.position, m.Chara[CharacterType.Hikaru].transform.position);
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            // The stored order is the existing flag first, then the flags written during restore:
            // opened steps and Hikaru's clear flag.
            Assert.Equal(new[] { "ClearSeika0", "OpenHikaru1", "ClearHikaru0", "OpenSeika1", "OpenDaia0" }, stored.SaveFlagList);
            Assert.True(Host.Get<GameObject>(m.Step(CharacterType.Seika, 0), "_clear").activeSelf);
            Assert.True(Host.Get<GameObject>(hikaru0, "_clear").activeSelf);
            // Daia has cleared nothing, so her step 1 shows its lock.
            Assert.True(Host.Get<Transform>(m.Step(CharacterType.Daia, 1), "_locked").gameObject.activeSelf);
            // After the animation the normal camera takes over and follows the last focused
            // character.
            Assert.Equal((m.Chara[CharacterType.Hikaru].transform, true, false), (m.Normal.Follow, m.Normal.enabled, m.Focus.enabled));
            Assert.All(m.Chara.Values, c => Assert.True(c.gameObject.activeSelf));
        }

        [Theory]
        [InlineData(false, "Boss")]
        [InlineData(true, "Normal")]
        public void MapLastBranchGoesToTheBossOnlyWhileItIsOpenAndUncleared(bool bossCleared, string expected)
        {
            var m = MapScene();
            var branch = m.Add<MapLastBranchState>();
            m.State("Last", branch);
            Host.Link(branch, "_last", m.State("Boss"));
            Host.Link(branch, "_normal", m.State("Normal"));
            Fill(m);
            // Every character has cleared its last own step, index 1, so the boss step is open.
            foreach (var type in new[] { MapStepType.Seika, MapStepType.Hikaru, MapStepType.Daia }) m.Save.MapData.ClearStep(type, 1);
            // The boss is step index 2 of type Other.
            if (bossCleared) m.Save.MapData.ClearStep(MapStepType.Other, 2);

            EngineLoop.Tick();

            Assert.Equal(expected, m.Fsm.currentState.name);
        }

        /// <summary>Start restores the steps and focuses the saved character; each character state changes to the next.</summary>
        private static (MapCharaState seika, MapCharaState daia) Focus(Map m)
        {
            var charaBranch = m.Add<MapCharaBranchState>();
            m.State("Start", m.Add<MapInitialState>(), charaBranch);
            var seika = m.Add<MapCharaState>();
            var daia = m.Add<MapCharaState>();
            Host.Set(seika, "_moveChara", m.Chara[CharacterType.Seika]);
            Host.Set(daia, "_moveChara", m.Chara[CharacterType.Daia]);
            Host.Link(charaBranch, "_seikaState", m.State("Seika", seika));
            Host.Link(charaBranch, "_daiaState", m.State("Daia", daia));
            Host.Link(seika, "_changeState", daia.state);
            return (seika, daia);
        }

        [Fact]
        public void MapCharacterMovesAlongOpenDirectionsIdlesAndChanges()
        {
            // Three own steps, so Seika has steps 0 to 2 and the boss step is at index 3.
            var m = MapScene(3);
            var (_, daia) = Focus(m);
            Host.Link(daia, "_changeState", m.State("Save", m.Add<MapSavePositionState>()));
            var sprites = new GameObject("Sprites").AddComponent<ArborFSM>();
            sprites.transform.SetParent(m.Scene.transform);
            var spriteChange = sprites.gameObject.AddComponent<MapCharaSpriteChangeState>();
            var watch = sprites.AddState("Watch", spriteChange);
            Host.Set(spriteChange, "_chara", m.Chara[CharacterType.Seika]);
            Host.Link(spriteChange, "_anyInput", watch);
            Host.Link(spriteChange, "_noInput", sprites.AddState("Wait"));
            Fill(m);
            m.Save.MapData.ClearStep(MapStepType.Seika, 0);
            // Steps 0 and 1 cleared let Seika walk up to step 2.
            m.Save.MapData.ClearStep(MapStepType.Seika, 1);
            m.Save.MapData.LastFocusChara = CharacterType.Seika;
            var seika = m.Chara[CharacterType.Seika];
            EngineLoop.Tick();

            m.Press("Up");
            EngineLoop.Tick();
            // The first move lands in the same tick as the press; the time is taken here to
            // measure the repeat.
            var moved = Time.time;
            Assert.Equal(1, seika.CurrentStepIndex);
            Assert.True(EngineLoop.TickUntil(() => seika.CurrentStepIndex == 2, 60));
            // Holding Up repeats a move roughly every half second.
            Assert.InRange(Time.time - moved, 0.49f, 0.52f);
            // Step 2 leads up only to the boss step, which is not open.
            for (var i = 0; i < 40; i++) EngineLoop.Tick();
            Assert.Same(m.Step(CharacterType.Seika, 2), m.S.CurrentStepRp.Value);
            Assert.Equal("Title Seika2", m.FrameText.text);

            m.Release("Up");
            // NoInput is still false right after this long tick and turns true only two ticks
            // later.
            EngineLoop.Tick(180f);
            Assert.False(seika.NoInput);
            EngineLoop.Tick();
            EngineLoop.Tick();
            Assert.True(seika.NoInput);
            var stand = m.Scene.GetComponentInChildren<MapCharaStand>();
            // The stand swaps from the idle pose to the wait pose, and the sprite state machine
            // takes its no-input exit.
            Assert.Equal((false, true), (Host.Get<GameObject>(stand, "_seikaIdle").activeSelf, Host.Get<GameObject>(stand, "_seikaWait").activeSelf));
            Assert.Equal("Wait", sprites.currentState.name);

            m.Press("Change");
            EngineLoop.Tick();
            // Changing character clears Seika's idle flag and moves the camera to Daia.
            Assert.Equal(("Daia", false), (m.Fsm.currentState.name, seika.NoInput));
            Assert.Same(m.Chara[CharacterType.Daia].transform, m.S.Camera.Follow);
            Assert.True(Host.Get<GameObject>(stand, "_daiaIdle").activeSelf);
            // The action is released and pressed again, so the second Change counts as a new
            // press.
            m.Release("Change");
            EngineLoop.Tick();
            m.Press("Change");
            EngineLoop.Tick();

            Assert.Equal("Save", m.Fsm.currentState.name);
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            // Saving keeps Seika on step 2 and Daia on step 0 and records Daia as the focused
            // character.
            Assert.Equal((2, 0, CharacterType.Daia), (stored.MapData.LastSeikaStep, stored.MapData.LastDaiaStep, stored.MapData.LastFocusChara));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SubmitSetsTheRunAndTheCutSceneThatLoadsTheMenu(bool destroyMode)
        {
            var m = MapScene();
            var (seika, daia) = Focus(m);
            var submit = m.Add<MapSubmitState>();
            Host.Link(daia, "_submitState", m.State("Submit", submit));
            Host.Link(submit, "_nextState", m.State("Next"));
            Fill(m);
            // Steps 0 and 1 cleared for all three open the boss step.
            foreach (var type in new[] { MapStepType.Seika, MapStepType.Hikaru, MapStepType.Daia })
            {
                m.Save.MapData.ClearStep(type, 0);
                m.Save.MapData.ClearStep(type, 1);
            }

            // In destroy mode Daia stands on the boss step and the others walk there before the run starts.
            m.S.BossStep.MusicMemo.isDestroyMode = destroyMode;
            (m.Save.MapData.LastDaiaStep, m.Save.MapData.LastHikaruStep) = destroyMode ? (2, 1) : (1, 0);
            var step = m.Step(CharacterType.Daia, destroyMode ? 2 : 1);
            EngineLoop.Tick();

            m.Press("Submit");
            EngineLoop.Tick();
            var start = Time.time;
            Assert.True(EngineLoop.TickUntil(() => m.Fsm.currentState.name == "Next", 120));

            // Destroy mode spends about a second walking the others to the boss step; otherwise
            // Next comes within 0.1 s.
            Assert.InRange(Time.time - start, destroyMode ? 0.95f : 0f, destroyMode ? 1.1f : 0.1f);
            // In destroy mode every character ends on index 2; otherwise Daia stays on 1 and the
            // others on 0.
            Assert.All(m.Chara.Values, c => Assert.Equal(destroyMode ? 2 : c == m.S.Daia ? 1 : 0, c.CurrentStepIndex));
            Assert.Same(step.MusicMemo, m.Holder.LatestMusic);
            Assert.Equal((CharacterType.Daia, step.StepType, step.Index, false, true),
                (m.Holder.SelectedCharacter, m.Holder.CurrentMapStep, m.Holder.CurrentMapIndex, m.Holder.MapClearFlag, m.S.Daia.Submit));
            // The end cut scene is stored in the holder for the map to play after the run, while
            // the step's own cut scene starts now.
            Assert.Same(step.CutSceneEndInfo, m.Holder.ClearCutSceneInfo);
            var service = Host.Resolve<CutSceneService>(m.Root);
            Assert.Same(step.CutSceneInfo, service.CutSceneInfo);
            service.OnEnd();
            // Ending the step's cut scene loads the menu scene.
            Assert.Equal("010_Menu", SceneManager.LoadedScenes.Last());
        }

        /// <summary>
        /// Rows: an unread tutorial asks its question; a read one or a step with no tutorial song
        /// goes straight to Normal.
        /// </summary>
        [Theory]
        [InlineData(true, false, "Question")]
        [InlineData(true, true, "Normal")]
        [InlineData(false, false, "Normal")]
        public void MovingOntoAnUnseenTutorialAsksItsQuestionAndSetsTheTutorialSong(bool tutorial, bool read, string branchTo)
        {
            var m = MapScene();
            var (_, daia) = Focus(m);
            var branch = m.Add<MapTutorialBranchState>();
            Host.Link(daia, "_submitState", m.State("Branch", branch));
            Host.Link(branch, "_normalState", m.State("Normal"));
            var question = m.Add<StorySkipState>();
            var answer = m.Add<StorySkipState>();
            Host.Link(branch, "_hasTutorialState", m.State("Question", m.Add<MapTutorialQuestionState>(), question));
            Host.Link(question, "_next", m.State("Answer", m.Add<MapTutorialAnswerState>(), answer));
            Host.Link(answer, "_next", m.State("Set", m.Add<MapTutorialSetState>()));
            Fill(m);
            var step = m.Step(CharacterType.Daia, 1);
            // Set after Fill, because Fill clears the tutorial song.
            var song = tutorial ? Host.Set(step, "_tutorialMusicMemo", ScriptableObject.CreateInstance<MusicMemo>()) : null;
            // Marks the step's cut scene as read in the save.
            if (read) step.CutSceneInfo.OnRead(m.Save);
            m.Save.MapData.ClearStep(MapStepType.Daia, 0);
            // With en chosen, the tutorial texts come from the table's en column.
            m.Save.Language = "en";
            EngineLoop.Tick();

            // Daia step 0 is cleared, so Up moves her onto step 1 before Submit.
            m.Press("Up");
            EngineLoop.Tick();
            m.Release("Up");
            m.Press("Submit");
            EngineLoop.Tick();
            EngineLoop.Tick();

            Assert.Equal(branchTo, m.Fsm.currentState.name);
            if (!tutorial || read) return;
            Assert.Equal("Question", m.TutorialText.text);
            // The question and answer are advanced with the UGUI submit action, not the map's own
            // Submit.
            MornUGUIGlobal.I.InputSubmit.Press();
            EngineLoop.Tick();
            EngineLoop.Tick();
            Assert.Equal(("Answer", "Answer"), (m.Fsm.currentState.name, m.TutorialText.text));
            // Released before the next press so that it counts as a new press.
            MornUGUIGlobal.I.InputSubmit.Release();
            EngineLoop.Tick();
            MornUGUIGlobal.I.InputSubmit.Press();
            EngineLoop.Tick();
            EngineLoop.Tick();
            Assert.Equal("Set", m.Fsm.currentState.name);
            // The tutorial song becomes the latest music, and the step's own song is kept in
            // CachedMusic.
            Assert.Equal((song, step.MusicMemo), (m.Holder.LatestMusic, m.Holder.CachedMusic));
        }
    }
}
