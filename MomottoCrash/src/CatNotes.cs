/*
 * Serializable note that adds a read-only end time to the base note data, passing every other
 * constructor argument straight to NotesBase.
 */
using System;

namespace MomottoCrash
{
    [Serializable]
    public class CatNotes : NotesBase
    {
        public readonly float EndTime;

        public CatNotes(
            float pressTime,
            float endTime,
            float nodeSpeed,
            NoteType noteType,
            NoteObjectPool noteObjectPool,
            GameLifetimeScope.NoteConverter converter,
            CharacterType characterType) : base(pressTime, nodeSpeed, noteType, noteObjectPool, converter, characterType)
        {
            EndTime = endTime;
        }
    }
}
