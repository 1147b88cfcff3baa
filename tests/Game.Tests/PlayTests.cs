using System;
using System.Linq;
using Arbor;
using Example;
using MomottoCrash;
using MomottoCrash.Result;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayTests
    {
        // Ticks are 0.125 s apart: tick 8 is at 1 s.
        private const string Chart = "00000000 10102000 30004000 10000000 E";

        private static ArborFSM Start(string chart, out GameLogic logic, bool auto = true)
        {
            Host.NewWorld();
            PlayerPrefs.SetInt("DebugAutoPlayMode", auto ? 1 : 0);
            var root = Host.BootRoot();
            Host.Resolve<OnePlaySaveHolder>(root).SetMusic(Host.Song(chart));
            var fsm = Host.GameScene(out var scene);
            EngineLoop.Tick();
            logic = Host.Get<GameLogic>(scene.GetComponent<GameLifetimeScope>(), "_gameLogic");
            return fsm;
        }

        [Fact]
        public void J9_AutoPlayJudgesEveryNotePerfect()
        {
            var fsm = Start(Chart, out var logic);
            var ended = false;
            int combo = 0, score = 0;
            logic.OnGameEnd.Subscribe(_ => ended = true);
            logic.OnComboChanged.Subscribe(x => combo = x);
            logic.OnScoreChanged.Subscribe(x => score = x);
            EngineLoop.TickUntil(() => ended, 600);
            foreach (var e in Debug.Errors) Console.WriteLine(e); Console.WriteLine(fsm.currentState.name);
            Assert.True(ended);
            Assert.Equal((5, 500), (combo, score));
        }
    }
}
