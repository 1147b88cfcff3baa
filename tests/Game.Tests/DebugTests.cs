/*
 * Drives the debug window and the debug-only game components through the test host. Each test
 * starts a fresh world with Host.NewWorld, boots the root scope, and reaches private fields by
 * name through Host.Get and Host.Set. EngineLoop advances the frames. Clicks and toggles are
 * queued on GUILayout first, and Draw then shows the window and sends a single OnGUI, so the
 * queued input is used in that one GUI pass. Type presses and releases keys one frame apart, and
 * FloatNear compares beat timings within 1e-4.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using MomottoCrash;
using MornBeat;
using MornDebug;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Timeline;
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        [Fact]
        public void DebugKeysOpenTheWindowAndAWrongKeyStartsOver()
        {
            Host.NewWorld();
            var ui = Host.Get<MornDebugUI>(Host.BootRoot(), "_mornDebugUI");

            // D E X B U G never holds an unbroken D E B U G, so the window stays hidden; the stray
            // X has to reset the typed sequence, and the full word typed next then opens it.
            Type(Key.D, Key.E, Key.X, Key.B, Key.U, Key.G);
            Assert.False(ui.IsShown);
            Type(Key.D, Key.E, Key.B, Key.U, Key.G);
            Assert.True(ui.IsShown);
        }

        [Fact]
        public void SaveCopiedThroughTheWindowIsRestoredAndTheGameQuits()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var ui = Host.Get<MornDebugUI>(root, "_mornDebugUI");
            // The load menu is appended to the window's private menu list, so its entry is drawn
            // in the same OnGUI pass as the save entries.
            Host.Get<List<MornDebugMenuBase>>(ui, "_menus").Add(ScriptableObject.CreateInstance<LoadJsonDebugMenu>());
            // A non-default offset marks the live save, so the value read back after the restore
            // shows the copy went through the clipboard.
            Host.Resolve<SaveManager>(root).Current.TimingOffset = 0.25f;

            // The save entries draw before the menus, so one pass copies and then restores.
            GUILayout.Click("クリップボードにコピー");
            GUILayout.Click("クリップボードから読み込む");
            Draw(ui);

            // A restore through the window must both persist the save and request an application
            // quit.
            Assert.True(SaveManagerUtil.TryLoad(out var restored));
            Assert.Equal(0.25f, restored.TimingOffset);
            Assert.True(Application.QuitRequested);
        }

        /// <summary>
        /// Each row is one bad clipboard: empty, the literal JSON null, and text that cannot be
        /// parsed. Each must log its own error prefix.
        /// </summary>
        [Theory]
        [InlineData("", "クリップボードが空です")]
        [InlineData("null", "jsonデータが不正です")]
        [InlineData("{oops", "JSONのパースに失敗")]
        public void LoadJsonDebugMenuRejectsBadJsonWithoutWritingOrQuitting(string json, string error)
        {
            Host.NewWorld();
            var menu = ScriptableObject.CreateInstance<LoadJsonDebugMenu>();
            GUIUtility.systemCopyBuffer = json;
            GUILayout.Click("クリップボードから読み込む");
            // The menu must expose exactly one item, since Single throws on zero or several; its
            // onClick runs directly, without drawing a window.
            menu.GetMenuItems().Single().onClick();

            // Errors are matched by prefix, so any detail appended after the message does not
            // affect the match.
            Assert.Contains(Debug.Errors, e => e.StartsWith(error));
            // A rejected load leaves nothing stored and no quit requested.
            Assert.False(SaveManagerUtil.TryLoad(out _));
            Assert.False(Application.QuitRequested);
        }

        [Fact]
        public void GameEntriesToggleAutoPlayAndSkipTheSong()
        {
            var fsm = PlayTests.Play(PlayTests.TwoNotes, out _, out _);
            var ui = Host.Get<MornDebugUI>(PlayTests.Root, "_mornDebugUI");
            // The debug entries are checked only once the play state machine has reached its third
            // state, within at most 60 frames.
            EngineLoop.TickUntil(() => fsm.currentState == fsm.states[2], 60);
            Assert.Contains("チート/オートプレイ", MornDebugCore.Entries);

            GUILayout.SetToggle("オートプレイ", true);
            Draw(ui);
            // The auto-play toggle is kept in PlayerPrefs as an int, 1 for on.
            Assert.Equal(1, PlayerPrefs.GetInt("DebugAutoPlayMode"));

            GUILayout.Click("SKIP");
            Draw(ui);
            // SKIP takes effect during OnGUI, and one more frame lets the state machine change to
            // End.
            EngineLoop.Tick();
            Assert.Equal("End", fsm.currentState.name);
        }

        [Fact]
        public void ResetPlayerDataNeedsBothActionsInOneFrame()
        {
            Host.NewWorld();
            var save = Host.Resolve<SaveManager>(Host.BootRoot());
            save.Current.UnlockMusicList.Add("song");
            Host.Scene(out var scene);
            var reset = new GameObject("Reset").AddComponent<ResetPlayerData>();
            reset.transform.SetParent(scene.transform);
            SceneBlanks.Fill(scene);
            var (key0, key1) = (Host.Get<InputActionReference>(reset, "_resetKey0").action,
                Host.Get<InputActionReference>(reset, "_resetKey1").action);

            // Each key is held for one frame and released before the other is pressed, so the two
            // are never down together and no reset may happen.
            key0.Press();
            EngineLoop.Tick();
            key0.Release();
            key1.Press();
            EngineLoop.Tick();
            key1.Release();
            Assert.False(Application.QuitRequested);

            // Both actions held in the same frame clear the unlocked songs and request a quit.
            key0.Press();
            key1.Press();
            EngineLoop.Tick();
            Assert.Empty(save.Current.UnlockMusicList);
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void ExporterWritesSixthsBetweenMarkersFromTheTimeline()
        {
            Host.NewWorld();
            var exporter = new GameObject("Exporter").AddComponent<GameTimelineBeatExporter>();
            var memo = Host.Set(exporter, "_beatMemo", ScriptableObject.CreateInstance<MornBeatMemoSo>());
            var timeline = Host.Set(exporter, "_timelineAsset", ScriptableObject.CreateInstance<TimelineAsset>());
            // The markers are added out of time order (1.6, 0, 1.0); the expected list shows that
            // the export works on them sorted.
            foreach (var time in new[] { 1.6, 0, 1.0 }) timeline.markerTrack.AddMarker(new Marker { time = time });

            exporter.Export();

            // Both gaps, the first from a marker at 0, are split into sixths.
            var expected = new[] { 0f, 1f / 6, 2f / 6, 0.5f, 4f / 6, 5f / 6, 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f,
                float.MaxValue };
            Assert.Equal(expected, Enumerable.Range(0, 14).Select(i => memo.GetBeatTiming(i)),
                new FloatNear());
        }

        [Fact]
        public void SoundTesterPlaysOnEveryBeat()
        {
            Host.NewWorld();
            var beat = Host.Resolve<MornBeatControllerMono>(Host.BootRoot());
            Host.Scene(out var scene);
            var tester = new GameObject("Tester").AddComponent<GameSoundTester>();
            tester.transform.SetParent(scene.transform);
            SceneBlanks.Fill(scene);
            var clip = Host.Set(tester, "_clip", new AudioClip());
            var memo = ScriptableObject.CreateInstance<MornBeatMemoSo>();
            // Three beats at 0, 0.05 and 0.1 s all fall before the 0.2 s of music time that the
            // loop waits for.
            memo.OverrideTimingList(new List<float> { 0f, 0.05f, 0.1f });
            // A tick before the beat starts lets the tester's own startup run first.
            EngineLoop.Tick();

            beat.StartAsync(new MornBeatStartInfo { BeatMemo = memo });
            EngineLoop.TickUntil(() => beat.PlayModule.MusicPlayingTime > 0.2, 30);

            // One one-shot of the tester's clip is expected per beat, three in all.
            Assert.Equal(new[] { clip, clip, clip },
                Host.Get<AudioSource>(tester, "_audioSource").OneShots.Select(o => o.clip));
        }

        /// <summary>
        /// Presses each key before a tick and releases it after, so each key counts as down in
        /// exactly one frame.
        /// </summary>
        private static void Type(params Key[] keys)
        {
            foreach (var key in keys)
            {
                Keyboard.current.Press(key);
                EngineLoop.Tick();
                Keyboard.current.Release(key);
            }
        }

        /// <summary>
        /// Shows the window before sending OnGUI, so the queued clicks and toggles reach the drawn
        /// entries.
        /// </summary>
        private static void Draw(MornDebugUI ui)
        {
            ui.Show();
            EngineLoop.Send(ui, "OnGUI");
        }

        private sealed class FloatNear : IEqualityComparer<float>
        {
            /// <summary>
            /// Absolute tolerance of 1e-4 absorbs float rounding such as 1f / 6 against the
            /// exporter's computed sixths.
            /// </summary>
            public bool Equals(float a, float b) => System.Math.Abs(a - b) < 1e-4f;
            /// <summary>
            /// A constant hash puts every float in one bucket, so near-equal values that would hash
            /// differently still reach Equals.
            /// </summary>
            public int GetHashCode(float f) => 0;
        }
    }
}
