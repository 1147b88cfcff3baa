/*
 * Holds the current song, beat chart, character and difficulty, and publishes changes through
 * UniRx subjects. Initialize uses the story chart only in story mode when the song has one. It
 * sends the character before the initialized event. ChangeCharacter sends an event only when the
 * character actually changes.
 */
using System;
using MornBeat;
using UniRx;

namespace MomottoCrash
{
    [Serializable]
    public class GameService
    {
        private readonly Subject<Unit> _initializedSubject = new();
        private readonly Subject<CharacterType> _onCharacterChanged = new();

        public MusicMemo Music { get; private set; }

        public MornBeatMemoSo BeatMemo { get; private set; }

        public CharacterType CurrentCharacter { get; private set; }

        public DifficultyType Difficulty { get; private set; }

        public IObservable<Unit> OnInitialized => _initializedSubject;
        public IObservable<CharacterType> OnCharacterChanged => _onCharacterChanged;

        public void Initialize(bool isStoryMode, MusicMemo music, CharacterType characterType,
            DifficultyType difficulty)
        {
            Music = music;
            //ストーリーモードなら譜面を分ける
            if (isStoryMode && music.StoryBeatMemo != null)
            {
                BeatMemo = music.StoryBeatMemo;
            }
            else
            {
                BeatMemo = music.BeatMemo;
            }

            CurrentCharacter = characterType;
            Difficulty = difficulty;
            // Initialize sends this event even when the character is unchanged. A Subject does not
            // replay values, so late subscribers miss it.
            _onCharacterChanged.OnNext(characterType);
            _initializedSubject.OnNext(Unit.Default);
        }

        public void ChangeCharacter(CharacterType characterType)
        {
            if (CurrentCharacter != characterType)
            {
                CurrentCharacter = characterType;
                _onCharacterChanged.OnNext(characterType);
            }
        }
    }
}
