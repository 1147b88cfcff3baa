/*
 * Each test starts a fresh world with Host.NewWorld, boots the root lifetime scope and resolves
 * services from its container. The save is then checked on disk through MornSaveUtil and
 * SaveManagerUtil. The tests cover the first save written at boot, save settings reaching
 * localization and the screen, the first-run language choice made by InitializeState, a save round
 * trip with reset and recovery from an unreadable file, and flags set and read through two
 * interfaces. The tests share static state such as EngineLoop, Screen and the save file, so the
 * assembly turns off test parallelization.
 */
using System.IO;
using Example;
using MomottoCrash;
using MornFlag;
using MornLocalize;
using MornSave;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void RootScopeBootsTheAppServices()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var save = Host.Resolve<SaveManager>(root);

            // Booting and resolving SaveManager is enough to leave a core save file on disk that
            // TryLoad can parse, before any explicit Save call.
            Assert.True(File.Exists(MornSaveUtil.GetCoreFilePath()));
            Assert.True(SaveManagerUtil.TryLoad(out _));
            var holder = Host.Resolve<OnePlaySaveHolder>(root);
            Assert.Equal(CharacterType.Daia, holder.SelectedCharacter);
            Assert.Equal(DifficultyType.Easy, holder.SelectedDifficulty);

            // Only the field on the current save is written, with no Save call, yet the
            // localization core is expected to report the new language at once.
            save.Current.Language = "ko";
            Assert.Equal("ko", Host.Resolve<MornLocalizeCore>(root).CurrentLanguage);

            // Resolution and FullScreen set on the save are expected to reach Screen immediately:
            // windowed 1280x720 first, then FullScreenWindow once FullScreen turns on.
            save.Current.Resolution = new Vector2Int(1280, 720);
            save.Current.FullScreen = false;
            Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            save.Current.FullScreen = true;
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        }

        [Theory]
        [InlineData(false, "jp")]
        [InlineData(true, "ko")]
        public void InitializeStatePicksTheFirstRunLanguage(bool confirmed, string expected)
        {
            Host.NewWorld();
            // Set before the boot, so it is already in place for anything that reads it during
            // boot and the first tick.
            Application.systemLanguage = SystemLanguage.Japanese;
            var root = Host.BootRoot();
            var save = Host.Resolve<SaveManager>(root);
            save.Current.Language = "ko";
            // With SystemLanguageConfirmed false the run is expected to replace "ko" with "jp",
            // following the Japanese system language; with it true, "ko" stays.
            save.Current.SystemLanguageConfirmed = confirmed;
            // The first state of this machine holds the InitializeState whose two links are
            // pointed at the plain Success and Failure states below.
            var fsm = Host.Scene(out var scene, typeof(InitializeState));
            var success = fsm.AddState("Success");
            var failure = fsm.AddState("Failure");
            Host.Link(fsm.states[0].behaviours[0], "_onSuccess", success);
            Host.Link(fsm.states[0].behaviours[0], "_onFailure", failure);
            SceneBlanks.Fill(scene);

            // One tick is enough for the state to run and leave through one of its links.
            EngineLoop.Tick();

            // Steam refuses, so the failure link is reserved first and wins over the later success.
            Assert.Same(failure, fsm.currentState);
            Assert.Equal(expected, save.Current.Language);
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            // An unconfirmed run must have written "jp" with the flag set; a confirmed run keeps
            // "ko", so the expression is false for it.
            Assert.Equal(!confirmed, stored.SystemLanguageConfirmed && stored.Language == "jp");
        }

        [Fact]
        public void SaveFileRoundTripsAndResets()
        {
            Host.NewWorld();
            var save = Host.Resolve<SaveManager>(Host.BootRoot());
            var data = save.Current;
            // Touches both kinds of data that ResetData treats differently: settings (timing
            // offset, language) and progress (scores, unlocks, affinity, flags, map steps).
            data.TimingOffset = 0.25f;
            data.Language = "en";
            data.ScoreList.Add(new SaveMusicResult { MusicName = "song" });
            data.UnlockMusicList.Add("IsMusicUnlocked_song");
            data.GetCharacterAffinity("Daia").Point = 5;
            data.RegisterFlag(new MornSaveFlag("OP"));
            data.MapData.ClearStep(MapStepType.Daia, 0);
            save.Save();

            Assert.True(SaveManagerUtil.TryLoad(out var loaded));
            // Comparing the JSON of both objects checks every serialized field in one assertion.
            Assert.Equal(JsonUtility.ToJson(data), JsonUtility.ToJson(loaded));

            // Reset keeps the settings and empties all progress; the checks read the file, so
            // ResetData has written it too.
            save.ResetData();
            Assert.True(SaveManagerUtil.TryLoad(out var reset));
            Assert.Equal(("en", 0.25f), (reset.Language, reset.TimingOffset));
            Assert.Empty(reset.ScoreList);
            Assert.Empty(reset.UnlockMusicList);
            Assert.Empty(reset.CharacterAffinityList);
            Assert.Empty(reset.SaveFlagList);
            Assert.False(reset.MapData.StepCleared(MapStepType.Daia, 0));

            // The core file becomes unreadable; the next world is given the same
            // persistentDataPath, and its boot is expected to fall back to default data in "jp"
            // and write a loadable file again.
            File.WriteAllText(MornSaveUtil.GetCoreFilePath(), "not a save");
            Host.NewWorld(Application.persistentDataPath);
            var fresh = Host.Resolve<SaveManager>(Host.BootRoot()).Current;
            Assert.Equal("jp", fresh.Language);
            Assert.True(SaveManagerUtil.TryLoad(out _));
        }

        [Fact]
        public void FlagsThroughTheRootContainer()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            // Both interfaces come from the root container; a flag set through one is expected to
            // be visible through the other.
            var setter = Host.Resolve<IMornFlagSetter>(root);
            var getter = Host.Resolve<IMornFlagGetter>(root);

            setter.FlagOn("a");
            Assert.True(getter.GetFlag("a"));
            setter.FlagOff("a");
            Assert.False(getter.GetFlag("a"));
        }
    }
}
