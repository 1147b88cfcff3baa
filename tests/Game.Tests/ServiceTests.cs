/*
 * Checks root services that Host.BootRoot creates: the BGM, SE and voice channels, the states that
 * load and unload clips, Steam achievements, and the Firebase service with its user id and launch
 * counter. Every test starts with Host.NewWorld. Results are read from recorded test-side state:
 * AudioSource.OneShots, SteamUserStats.StoredAchievements, Debug.Errors, and values under
 * users/{id} in the default FirebaseDatabase.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Example;
using Firebase;
using Firebase.Database;
using MomottoCrash;
using MornSteam;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void SharedChannelsPlayOnTheirSources()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var (bgm, se, voice) = (Host.Resolve<CommonBgmSource>(root), Host.Resolve<CommonSeSource>(root),
                Host.Resolve<CommonVoiceSource>(root));
            var (bgmClip, seClip, voiceClip) = (new AudioClip(), new AudioClip(), new AudioClip());

            // BGM plays as the source's clip with the given volume.
            bgm.Play(bgmClip, 0.5f);
            var bgmSource = Host.Get<AudioSource>(bgm, "_audioSource");
            Assert.Equal((bgmClip, 0.5f, true), (bgmSource.clip, bgmSource.volume, bgmSource.isPlaying));

            // SE goes out as exactly one one-shot, which keeps its clip and volume.
            se.Play(seClip, 0.3f);
            Assert.Equal((seClip, 0.3f), Host.Get<AudioSource>(se, "_audioSource").OneShots.Single());

            var voiceSource = Host.Get<AudioSource>(voice, "_audioSource");
            // loop is set true before Play so the test can show that the voice channel turns it
            // off.
            voiceSource.loop = true;
            voice.Play(voiceClip, 0.8f);
            Assert.Equal((voiceClip, 0.8f, false, true),
                (voiceSource.clip, voiceSource.volume, voiceSource.loop, voiceSource.isPlaying));
            // Each channel has its own source: the BGM plays on under the voice.
            Assert.Equal((bgmClip, true), (bgmSource.clip, bgmSource.isPlaying));
            voice.Stop();
            Assert.False(voiceSource.isPlaying);
        }

        [Fact]
        public void PreloadWaitsForEveryClipThenUnloadMovesOn()
        {
            Host.NewWorld();
            Host.BootRoot();
            // The preload state is state 0 and moves to the unload state, state 1, which moves to
            // End.
            var fsm = Host.Scene(out var scene, typeof(SoundPreloadState), typeof(SoundUnloadState));
            var end = fsm.AddState("End");
            var (preload, unload) = (fsm.states[0].behaviours[0], fsm.states[1].behaviours[0]);
            // The null entry checks that both states tolerate a null clip. Only the first two
            // clips are checked at the end.
            var clips = new[] { new AudioClip(), new AudioClip(), null };
            Host.Set(preload, "_audioClips", clips);
            Host.Set(unload, "_audioClips", clips);
            Host.Link(preload, "_nextState", fsm.states[1]);
            Host.Link(unload, "_nextState", end);
            SceneBlanks.Fill(scene);

            // After the first tick the preload state is still current.
            EngineLoop.Tick();
            Assert.Same(fsm.states[0], fsm.currentState);
            // The second clip is still loading in the next frame: the first alone does not move the state.
            clips[1].UnloadAudioData();
            clips[1].LoadAudioData();
            EngineLoop.Tick();
            Assert.Same(fsm.states[0], fsm.currentState);

            // Within five ticks the machine passes through unload to End, and both real clips end
            // up Unloaded.
            Assert.True(EngineLoop.TickUntil(() => fsm.currentState == end, 5));
            Assert.All(clips.Take(2), c => Assert.Equal(AudioDataLoadState.Unloaded, c.loadState));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AchievementsReachSteamOnlyWhenItInitialises(bool steamInits)
        {
            Host.NewWorld();
            // Whether Steam initialises is set before boot, so the achievement service sees it
            // when it is created.
            SteamAPI.InitSucceeds = steamInits;
            var achievements = Host.Resolve<AchievementService>(Host.BootRoot());

            // None is never stored. Steam_momo_001 is stored only when Steam initialised.
            achievements.UnlockAchievement(AchievementType.None);
            achievements.UnlockAchievement(AchievementType.Steam_momo_001);
            Assert.Equal(steamInits ? new[] { "Steam_momo_001" } : new string[0], SteamUserStats.StoredAchievements);
            Assert.Equal(steamInits, MornSteamManager.Initialized);

            // The static reset clears the stored list in both cases.
            AchievementService.ResetAchievement();
            Assert.Empty(SteamUserStats.StoredAchievements);
        }

        [Fact]
        public void FirebaseKeepsTheUserIdCountsLaunchesAndSendsPlayData()
        {
            Host.NewWorld();
            var root = Host.BootRoot();
            var save = Host.Resolve<SaveManager>(root);
            // Booting alone creates a non-empty user id, writes it to stored save data and counts
            // one launch.
            var id = save.Current.FirebaseUserId;
            Assert.False(string.IsNullOrEmpty(id));
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            Assert.Equal(id, stored.FirebaseUserId);
            Assert.Equal(1, User(id, "launch_count"));

            // Initialising a second service keeps the same id and raises the count to 2. The
            // checks right after rely on the call having finished before Forget returns.
            new FirebaseService(save).InitializeAsync(default).Forget();
            Assert.Equal(id, save.Current.FirebaseUserId);
            Assert.Equal(2, User(id, "launch_count"));

            // Play counts are 3, 2, 0 and 1, so totalPlayCount is 6, while playCount is the chosen
            // Normal's 2.
            var result = new SaveMusicResult
            {
                MusicName = "song", Easy = new() { PlayCount = 3 }, Normal = new() { Score = 900, PlayCount = 2 },
                Hard = new(), VeryHard = new() { PlayCount = 1 },
            };
            var affinity = new SaveCharacterAffinity("Daia") { Level = 2, MidLevel = 1 };
            Host.Resolve<FirebaseService>(root)
                .SendPlayData(CharacterType.Daia, affinity, DifficultyType.Normal, result, 1000, 80, true);

            // results holds a single entry under a generated key, read with Values.Single.
            var entry = (Dictionary<string, object>)((Dictionary<string, object>)User(id, "results")).Values.Single();
            Assert.Equal(new[]
            {
                "gameType", "playMode", "character", "difficulty", "clearType", "score", "maxScore", "clearRank",
                "clearRate", "playCount", "totalPlayCount", "affinityLevel", "affinityMidLevel",
            }, entry.Keys);
            // gameType carries the MusicName, difficulty the enum name, and the affinity values
            // come from Level 2 and MidLevel 1.
            Assert.Equal(new object[] { "song", "Story", "Normal", 900, 2, 6, 2, 1 },
                new[] { "gameType", "playMode", "difficulty", "score", "playCount", "totalPlayCount", "affinityLevel", "affinityMidLevel" }
                    .Select(k => entry[k]));
        }

        [Fact]
        public void FirebaseDropsWritesUntilInitialisedAndStaysDownWhenDependenciesFail()
        {
            Host.NewWorld();
            var save = Host.Resolve<SaveManager>(Host.BootRoot());
            var id = save.Current.FirebaseUserId;

            var service = new FirebaseService(save);
            // These two writes come before initialisation, so they must be dropped.
            service.SetIntValue("x", 1);
            service.SetStringValue("y", "a");
            // The dependency check fails, so an error naming the status is logged and the service
            // stays uninitialised.
            FirebaseApp.StandInStatus = DependencyStatus.UnavailableOther;
            service.InitializeAsync(default).Forget();
            // This write is also dropped, and the launch count stays at the 1 from boot.
            service.SetBoolValue("z", true);

            Assert.Contains(Debug.Errors, e => e.Contains(nameof(DependencyStatus.UnavailableOther)));
            Assert.All(new[] { "x", "y", "z" }, k => Assert.Null(User(id, k)));
            Assert.Equal(1, User(id, "launch_count"));
        }

        /// <summary>
        /// Reads users/{id}/{key}; the tests expect null for a key that was never written.
        /// </summary>
        private static object User(string id, string key) =>
            FirebaseDatabase.DefaultInstance.RootReference.Child($"users/{id}/{key}").GetValue();
    }
}
