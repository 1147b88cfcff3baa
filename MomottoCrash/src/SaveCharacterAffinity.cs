/*
 * A serializable affinity record for one character, holding level, mid level, leftover points,
 * pieces owned and a New-display flag. The constructor starts at level 1 and mid level 1 with
 * nothing owned and the flag set, and MakeCopy returns a new instance carrying every field.
 */
using System;

namespace MomottoCrash
{
    [Serializable]
    public class SaveCharacterAffinity
    {
        public string CharacterName;
        public int Level;
        public int MidLevel;
        public int Point;
        public int HavePeaceCount;
        public bool isCheckNewPeace = true; // New表示用フラグ
        
        public SaveCharacterAffinity(string characterName)
        {
            CharacterName = characterName;
            Level = 1;
            MidLevel = 1;
            Point = 0;
            HavePeaceCount = 0;
            isCheckNewPeace = true;
        }

        public SaveCharacterAffinity MakeCopy()
        {
            return new SaveCharacterAffinity(CharacterName)
            {
                Level = Level,
                MidLevel = MidLevel,
                Point = Point,
                HavePeaceCount = HavePeaceCount,
                isCheckNewPeace = isCheckNewPeace
            };
        }
    }
}
