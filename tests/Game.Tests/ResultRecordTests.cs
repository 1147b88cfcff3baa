/*
 * Checks what the end of a song writes: rank, clear type, affinity points, the stored record, the
 * story map step and the results sent to Firebase. Each test plays through PlayTests.Play, so
 * Holder and Save resolve from the root that call booted. End builds a one-note play, overwrites
 * score and gauge directly and calls OnMusicEnd, so the results come from chosen numbers rather
 * than judged ones. SetUp gives each affinity award its own power of ten, so a total such as 10011
 * shows which awards were given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Firebase.Database;
using MomottoCrash;
using MomottoCrash.Result;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ResultRecordTests
    {
        /// <summary>
        /// Only valid once PlayTests.Play has set Root for the current play.
        /// </summary>
        private static OnePlaySaveHolder Holder => Host.Resolve<OnePlaySaveHolder>(PlayTests.Root);
        private static SaveData Save => Host.Resolve<SaveManager>(PlayTests.Root).Current;

        /// <summary>Affinity points 1 a play, 10 a clear, 100 a full combo, 1000 a perfect, 10000 a first clear.</summary>
        private static void SetUp(int gaugeMax)
        {
            // Called inside Play's setup, before the first frame, so these values are in place
            // when the scope starts.
            var config = Host.Get<CharacterAffinityPointConfig>(PlayTests.Scope, "_characterAffinityPointConfig");
            foreach (var (field, value) in new[] { ("_valuePlay", 1), ("_valueCleared", 10), ("_valueFullCombo", 100),
                         ("_valuePerfectCombo", 1000), ("_valueFirstClearedThisDifficulty", 10000) })
                Host.Set(config, field, value);
            var settings = Host.Get<GameSettings>(PlayTests.Scope, "_gameSettings");
            // End passes 100 here, so the gauge values in those tests read as percentages.
            settings.GaugeMaxValue = gaugeMax;
            // Only Hard's border is set here; the Easy border of 75 that the clear theory checks
            // comes from the existing settings.
            settings.GaugeHard.ClearBorder = 80;
        }

        /// <summary>
        /// A prepared play of one press note at 1 s, pressed at hitAt (null: left unjudged, so a Miss); then the
        /// score (of 100) and the gauge (of 100) are set and the music ends.
        /// </summary>
        private static SaveMusicResult.ResultStatus End(double? hitAt, int score, int gauge,
            Action<OnePlaySaveHolder, SaveMusicResult> setup = null)
        {
            PlayTests.Play("00000000 1", out var logic, out _, setup: (holder, music) =>
            {
                SetUp(100);
                // setup receives this music's saved record, so earlier results can be seeded
                // before the play.
                setup?.Invoke(holder, Save.GetResult(music));
            });
            PlayTests.At(0.5);
            // With null the note is left unjudged. There is one note, so the maximum score is 100
            // and the score argument is a percentage.
            if (hitAt is { } t)
            {
                PlayTests.At(t);
                PlayTests.Tap("Press");
            }

            // Overwritten after judging, so OnMusicEnd reads exactly the given score and gauge.
            Host.Get<ReactiveProperty<int>>(logic, "_scoreRp").Value = score;
            Host.Get<ReactiveProperty<int>>(logic, "_gaugeRp").Value = gauge;
            logic.OnMusicEnd();
            var stored = Save.GetResult(Holder.LatestMusic);
            // Returns the Hard record when Hard is selected, and the Easy record otherwise.
            return Holder.SelectedDifficulty == DifficultyType.Hard ? stored.Hard : stored.Easy;
        }

        [Fact]
        public void MusicEndRecordsRanksAndSavesThePlay()
        {
            // Three notes at 1.0, 1.25 and 1.5 s, all auto-Perfect.
            var fsm = PlayTests.Play("00000000 10102000 E", out _, out _, auto: true, setup: (holder, _) =>
            {
                SetUp(10);
                holder.CurrentGameMode = GameMode.Story;
                (holder.CurrentMapStep, holder.CurrentMapIndex) = (MapStepType.Hikaru, 2);
                holder.SelectedDifficulty = DifficultyType.Normal;
            });
            EngineLoop.TickUntil(() => fsm.currentState.name == "End", 600);

            var result = Host.Resolve<ResultHolder>(PlayTests.Root);
            // The seven ResultType values, read in enum order.
            Assert.Equal(new[] { 3, 0, 0, 0, 3, 300, 100 }, Enum.GetValues<ResultType>().Select(result.GetResult));
            // 11111 means all five awards: play, clear, full combo, perfect and first clear.
            Assert.Equal((MusicRank.MMM, MusicClearType.Perfect, 11111),
                (Holder.LatestMusicRank, Holder.LatestMusicClearType, Holder.LatestAddCharacterAffinityPoint));
            Assert.True(SaveManagerUtil.TryLoad(out var stored));
            var normal = stored.GetResult(Holder.LatestMusic).Normal;
            Assert.Equal((300, MusicClearType.Perfect, MusicRank.MMM, 1), (normal.Score, normal.ClearType, normal.LatestRank, normal.PlayCount));
            Assert.True(stored.IsUnlocked(Holder.LatestMusic));
            Assert.True(stored.MapData.StepCleared(MapStepType.Hikaru, 2));
            // Exactly one results entry is sent. Its score is compared through Convert.ToInt64, so
            // the check holds whatever numeric type it is stored as.
            var sent = (Dictionary<string, object>)FirebaseDatabase.DefaultInstance.RootReference
                .Child($"users/{stored.FirebaseUserId}/results").GetValue();
            Assert.Equal(300L, Convert.ToInt64(((Dictionary<string, object>)sent.Values.Single())["score"]));
        }

        /// <summary>
        /// Bands by score percent: 99 and above MMM, 95 to 98 MM, 90 to 94 M, 80 to 89 A, 70 to 79
        /// B, 55 to 69 C, 54 and below D.
        /// </summary>
        [Theory]
        [InlineData(99, MusicRank.MMM)]
        [InlineData(98, MusicRank.MM)]
        [InlineData(95, MusicRank.MM)]
        [InlineData(94, MusicRank.M)]
        [InlineData(90, MusicRank.M)]
        [InlineData(89, MusicRank.A)]
        [InlineData(80, MusicRank.A)]
        [InlineData(79, MusicRank.B)]
        [InlineData(70, MusicRank.B)]
        [InlineData(69, MusicRank.C)]
        [InlineData(55, MusicRank.C)]
        [InlineData(54, MusicRank.D)]
        public void RankFollowsTheScorePercent(int score, MusicRank rank)
        {
            // No hit and no gauge; only the score changes between cases.
            End(null, score, 0);
            Assert.Equal(rank, Holder.LatestMusicRank);
        }

        /// <summary>
        /// 10011 is play 1 + clear 10 + first clear 10000; a failed play earns only the play point.
        /// </summary>
        [Theory]
        [InlineData(DifficultyType.Easy, 75, MusicClearType.Clear, 10011)]
        [InlineData(DifficultyType.Easy, 74, MusicClearType.Failed, 1)]
        [InlineData(DifficultyType.Hard, 80, MusicClearType.Clear, 10011)]
        [InlineData(DifficultyType.Hard, 79, MusicClearType.Failed, 1)]
        public void ClearAtTheDifficultysBorderClearsTheStoryStep(DifficultyType difficulty, int gauge,
            MusicClearType expected, int points)
        {
            var stored = End(null, 0, gauge, (holder, _) =>
            {
                holder.SelectedDifficulty = difficulty;
                holder.CurrentGameMode = GameMode.Story;
                (holder.CurrentMapStep, holder.CurrentMapIndex) = (MapStepType.Seika, 1);
            });
            Assert.Equal((expected, expected, points), (Holder.LatestMusicClearType, stored.ClearType, Holder.LatestAddCharacterAffinityPoint));
            Assert.Equal(expected == MusicClearType.Clear, Save.MapData.StepCleared(MapStepType.Seika, 1));
        }

        /// <summary>
        /// Both cases have gauge 0, so there is no clear and no first-clear award. The Perfect hit
        /// earns 1101 (play + full combo + perfect), and the Good hit earns 101.
        /// </summary>
        [Theory]
        [InlineData(0.99, MusicClearType.Perfect, 1101)]
        [InlineData(0.93, MusicClearType.FullCombo, 101)]
        public void NoMissIsAFullComboAndAllPerfectIsPerfectWhateverTheGauge(double hitAt, MusicClearType expected, int points)
        {
            var stored = End(hitAt, 100, 0);
            Assert.Equal((expected, expected, points), (Holder.LatestMusicClearType, stored.ClearType, Holder.LatestAddCharacterAffinityPoint));
        }

        [Theory]
        [InlineData(90, 90, MusicRank.M, 10)]
        [InlineData(70, 80, MusicRank.A, 0)]
        public void HigherScoreReplacesTheRecordLowerKeepsItAndPlaysAreCounted(int score, int storedScore, MusicRank storedRank, int update)
        {
            // The seeded Easy record is 80 points, rank A, two plays, Clear.
            var stored = End(null, score, 0, (_, record) =>
                (record.Easy.Score, record.Easy.LatestRank, record.Easy.PlayCount, record.Easy.ClearType) = (80, MusicRank.A, 2, MusicClearType.Clear));
            // UpdateRecordScore is the rise over the stored score, 90 - 80 = 10, or 0 when the new
            // score is lower; the play count goes from 2 to 3 in both cases.
            Assert.Equal((storedScore, storedRank, 3, update), (stored.Score, stored.LatestRank, stored.PlayCount, Holder.UpdateRecordScore));
            // A failed play does not take the clear away.
            Assert.Equal((MusicClearType.Failed, MusicClearType.Clear), (Holder.LatestMusicClearType, stored.ClearType));
        }

        /// <summary>
        /// A Perfect stays through a failed play, a FullCombo stays through a gauge clear, a Failed
        /// record becomes Clear with a full gauge, and a Clear becomes FullCombo after a Good-only
        /// hit.
        /// </summary>
        [Theory]
        [InlineData(MusicClearType.Perfect, null, 0, MusicClearType.Perfect)]
        [InlineData(MusicClearType.FullCombo, null, 100, MusicClearType.FullCombo)]
        [InlineData(MusicClearType.Failed, null, 100, MusicClearType.Clear)]
        [InlineData(MusicClearType.Clear, 0.93, 0, MusicClearType.FullCombo)]
        public void StoredClearTypeOnlyMovesUp(MusicClearType before, double? hitAt, int gauge, MusicClearType after)
        {
            // Score is 0 throughout, so only the clear type is compared.
            var stored = End(hitAt, 0, gauge, (_, record) => record.Easy.ClearType = before);
            Assert.Equal(after, stored.ClearType);
        }
    }
}
