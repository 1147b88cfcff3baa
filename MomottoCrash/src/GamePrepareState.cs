/*
 * Sets up one play before gameplay starts. It reads the music, character and difficulty from the
 * one-play save holder and initializes the game service. It then picks the chart for the
 * difficulty and prepares the game logic and the video. Only after both are ready does it start
 * the video and exit.
 */
using Arbor;
using Cysharp.Threading.Tasks;
using MornSave;
using UnityEngine;
using UnityEngine.Video;
using VContainer;

namespace MomottoCrash
{
    public class GamePrepareState : StateBehaviour
    {
        [Inject] private GameLogic _gameLogic;
        [Inject] private GameService _gameService;
        [Inject] private OnePlaySaveHolder _onePlayHolder;

        [SerializeField]
        private StateLink _exitStateLink;

        [SerializeField]
        private VideoPlayer _videoPlayer;
        public override async void OnStateBegin()
        {
            var latestMusic = _onePlayHolder.LatestMusic;
            // In story mode a destroy-mode song always uses Daia, whatever character was selected.
            var latestCharacter = _onePlayHolder.IsStoryMode && latestMusic.isDestroyMode
                ? CharacterType.Daia
                : _onePlayHolder.SelectedCharacter;
            var latestDifficulty = _onePlayHolder.SelectedDifficulty;
            _gameService.Initialize(_onePlayHolder.IsStoryMode, latestMusic, latestCharacter, latestDifficulty);

            // A difficulty outside the three listed yields a null chart, which is passed to
            // PrepareAsync as is.
            var score = latestDifficulty switch
            {
                DifficultyType.Easy => latestMusic.EasyMusicScore,
                DifficultyType.Normal => latestMusic.NormalMusicScore,
                DifficultyType.Hard => latestMusic.HardMusicScore,
                _ => null
            };

            
            // Preparation starts before the logic is awaited so both proceed together; the loop
            // below then polls once per frame until the player reports it is prepared.
            _videoPlayer.Prepare();

            // 初期化
            await _gameLogic.PrepareAsync(score);

            while (!_videoPlayer.isPrepared)
            {
                await UniTask.Yield(CancellationTokenOnEnd);
            }

            _videoPlayer.Play();

            Transition(_exitStateLink);
        }
    }
}
