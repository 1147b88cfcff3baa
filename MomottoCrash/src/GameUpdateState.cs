/*
 * Drives gameplay while active: game logic updates every frame. Debug GUI entries let you skip the
 * song or toggle auto-play. The state leaves through the exit or pause link when the logic reports
 * the game ended or paused. Every registration and subscription is tied to the state's end token,
 * so they last only as long as the state.
 */
using System;

using Cysharp.Threading.Tasks;
using MornDebug;
using UniRx;
using UnityEngine;

using Arbor;
using VContainer;
namespace MomottoCrash
{
    public class GameUpdateState : StateBehaviour
    {
        [Inject] private GameLogic _gameLogic;
        [SerializeField] private StateLink _exitStateLink;
        [SerializeField] private StateLink _pauseStateLink;
        public override void OnStateBegin()
        {
            //開発用流すボタン
            MornDebugCore.RegisterGUI("チート/ゲームスキップ", () =>
            {
                if (GUILayout.Button("SKIP")) _gameLogic.OnMusicEnd();
            }, CancellationTokenOnEnd);

            var key = "DebugAutoPlayMode";
            // The auto-play flag is stored in PlayerPrefs as 1 or 0 and reloaded on every entry;
            // the toggle writes back only when the value actually changes.
            _gameLogic.DebugAutoPlayMode = PlayerPrefs.GetInt(key, 0) == 1;
            MornDebugCore.RegisterGUI("チート/オートプレイ", () =>
             {
                 var before = _gameLogic.DebugAutoPlayMode;
                 _gameLogic.DebugAutoPlayMode = GUILayout.Toggle(_gameLogic.DebugAutoPlayMode, "オートプレイ");
                 if (before != _gameLogic.DebugAutoPlayMode)
                 {
                     PlayerPrefs.SetInt(key, _gameLogic.DebugAutoPlayMode ? 1 : 0);
                 }
             }, CancellationTokenOnEnd);

            _gameLogic.OnGameEnd
                .Subscribe(_ => Transition(_exitStateLink))
                .AddTo(CancellationTokenOnEnd);

            _gameLogic.OnGamePause
                .Subscribe(_ => Transition(_pauseStateLink))
                .AddTo(CancellationTokenOnEnd);
        }

        public override void OnStateUpdate()
        {
            _gameLogic.UpdateLogic(CancellationTokenOnEnd);
        }
    }
}
