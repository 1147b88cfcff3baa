/*
 * Sets up the game background once the game service reports that it is initialized, then fades a
 * clear overlay in and out as the gauge crosses a clear threshold. Initialize computes that
 * threshold from the difficulty's percentage border and the gauge maximum, and it also picks the
 * main material and sprite from the current music. The gauge handler reads the same _clearBorder
 * field, so it does nothing until Initialize has set it.
 */
using DG.Tweening;
using MornGlobal;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class GameBackgroundChanger : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _mainBg;
        [SerializeField] private SpriteRenderer _clearBg;
        [SerializeField] private Material _normal;
        [SerializeField] private Material _destroy;
        [Inject] private GameLogic _gameLogic;

        [Inject] private OnePlaySaveHolder _saveHolder;

        [Inject] private GameSettings _gameSettings;

        [Inject] private GameService _gameService;
        private float _clearBorder;

        private void Awake()
        {
            _gameService.OnInitialized
                .Subscribe(_ =>
                {
                    Initialize();
                })
                .AddTo(this);

            _gameLogic.OnGaugeChanged
                .Subscribe(x =>
                {
                    // A zero border means Initialize has not run yet, or the border computed to
                    // zero, so the overlay is left alone.
                    if (_clearBorder == 0) return;
                    // Reaching the border fades the overlay to alpha 0.35 over 0.5 s, and dropping
                    // below it fades the overlay out. Every gauge change starts a new tween.
                    if (x >= _clearBorder) _clearBg.DOFade(0.35f, 0.5f);
                    if (x < _clearBorder) _clearBg.DOFade(0f, 0.5f);
                })
                .AddTo(this);
        }

        /// <summary>
        /// 曲・難易度によってUIを変更
        /// </summary>
        private void Initialize()
        {
            //難易度
            var border = _gameService.Difficulty switch
            {
                DifficultyType.Easy => _gameSettings.GaugeEasy.ClearBorder * 0.01f,
                DifficultyType.Normal => _gameSettings.GaugeNormal.ClearBorder * 0.01f,
                DifficultyType.Hard => _gameSettings.GaugeHard.ClearBorder * 0.01f,
                DifficultyType.VeryHard => _gameSettings.GaugeVeryHard.ClearBorder * 0.01f,
                _ => throw new System.ArgumentOutOfRangeException()
            };
            // For example, ClearBorder 70 with GaugeMaxValue 1000 gives border 0.7 and
            // _clearBorder 700.
            _clearBorder = (_gameSettings.GaugeMaxValue * border);
            Debug.Log($"クリアボーダー: {_clearBorder} (ゲージ最大値: {_gameSettings.GaugeMaxValue} x 難易度ボーダー: {border})");

            //曲の背景
            _mainBg.material = _gameService.Music.isDestroyMode ? _destroy : _normal;
            // A null music background keeps whatever sprite the renderer already had.
            if (_gameService.Music.Background != null) _mainBg.sprite = _gameService.Music.Background;
        }
    }
}
