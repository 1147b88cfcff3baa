/*
 * Adds BeatType flag tests that compare bits directly: one checks a single flag, and one reports
 * whether a beat entry holds any kind of note.
 */
using MomottoCrash.Sound;

namespace MomottoCrash
{
    public static class GameLogicUtil
    {
        /// <summary>
        /// True only when every bit of flag is set, so a zero flag always matches.
        /// </summary>
        public static bool HasFlagNoBoxing(this BeatType beatType, BeatType flag) => (beatType & flag) == flag;

        public static bool IsNotes(this BeatType beatType)
        {
            // ノーツが含まれているか
            if (beatType.HasFlagNoBoxing(BeatType.NoteA))
            {
                return true;
            }

            if (beatType.HasFlagNoBoxing(BeatType.NoteB))
            {
                return true;
            }

            //ネコ
            if (beatType.HasFlagNoBoxing(BeatType.Cat))
            {
                return true;
            }

            return false;
        }
    }
}
