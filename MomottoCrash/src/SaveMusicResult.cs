/*
 * Serializable per-song record with one status per difficulty; a song counts as cleared if any of
 * the four statuses has a clear type other than NoPlay or Failed. MakeCopy builds new status
 * objects, so the copy can change without touching the stored record.
 */
using System;

namespace MomottoCrash
{
    [Serializable]
    public class SaveMusicResult
    {
        [Serializable]
        public class ResultStatus
        {
            public int Score;
            public MusicClearType ClearType;
            public MusicRank LatestRank;
            public int PlayCount;

            /// <summary>
            /// Both NoPlay (never played) and Failed count as not cleared.
            /// </summary>
            public bool HasClear => ClearType != MusicClearType.NoPlay && ClearType != MusicClearType.Failed;
        }

        //----------------------------------------
        // フィールド
        //----------------------------------------

        public string MusicName;
        /// <summary>
        /// HasClearAny and MakeCopy read all four statuses, so each must be non-null;
        /// SaveData.GetResult creates all four for new songs.
        /// </summary>
        public ResultStatus Easy;
        public ResultStatus Normal;
        public ResultStatus Hard;
        public ResultStatus VeryHard;

        public bool HasClearAny => Easy.HasClear || Normal.HasClear || Hard.HasClear || VeryHard.HasClear;

        /// <summary>
        /// Copies field by field, so a field added to ResultStatus must also be added here or
        /// copies lose it.
        /// </summary>
        public SaveMusicResult MakeCopy()
        {
            return new SaveMusicResult
            {
                MusicName = MusicName,
                Easy = new ResultStatus
                {
                    Score = Easy.Score,
                    ClearType = Easy.ClearType,
                    LatestRank = Easy.LatestRank,
                    PlayCount = Easy.PlayCount,
                },
                Normal = new ResultStatus
                {
                    Score = Normal.Score,
                    ClearType = Normal.ClearType,
                    LatestRank = Normal.LatestRank,
                    PlayCount = Normal.PlayCount,
                },
                Hard = new ResultStatus
                {
                    Score = Hard.Score,
                    ClearType = Hard.ClearType,
                    LatestRank = Hard.LatestRank,
                    PlayCount = Hard.PlayCount,
                },
                VeryHard = new ResultStatus
                {
                    Score = VeryHard.Score,
                    ClearType = VeryHard.ClearType,
                    LatestRank = VeryHard.LatestRank,
                    PlayCount = VeryHard.PlayCount,
                },
            };
        }
    }
}
