/*
 * A concrete note type that adds nothing to its base; every argument goes straight to the shared
 * constructor.
 */
using System;

namespace MomottoCrash
{
    [Serializable]
    public class Notes : NotesBase
    {
        public Notes(float pressTime, float nodeSpeed, NoteType noteType, NoteObjectPool noteObjectPool,
            GameLifetimeScope.NoteConverter converter, CharacterType characterType)
            : base(pressTime, nodeSpeed, noteType, noteObjectPool, converter, characterType)
        {
        }
    }
}
