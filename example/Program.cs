/*
 * Checks the arguments, then boots the root scope and the boot state machine. It builds the game
 * scene around a song made from the chart file and ticks frames until the game logic reports its
 * end. The counts come from the root's result holder. The exit code is 1 for bad arguments, 2 when
 * the chart never ends within the frame cap, and 0 once the result is printed.
 */
using System;
using System.IO;
using Example;
using MomottoCrash;
using MomottoCrash.Result;
using MornSave;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: boots the root scope as the engine would, runs the boot state machine, then plays the chart
// given on the command line under the game's own auto-play switch and prints the result.
var difficulties = new[] { "easy", "normal", "hard" };
// The second argument is read only when one is given, since && binds before ||, and its case is
// ignored, so "Hard" passes.
if (args.Length < 1 || !File.Exists(args[0]) || args.Length > 1 && Array.IndexOf(difficulties, args[1].ToLowerInvariant()) < 0)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <chart file> [easy|normal|hard]");
    return 1;
}

// With MOMOTTO_DATA unset this passes null, and NewWorld then picks a fresh temporary folder, so
// separate runs never share a save.
Host.NewWorld(Environment.GetEnvironmentVariable("MOMOTTO_DATA"));
PlayerPrefs.SetInt("DebugAutoPlayMode", 1);
var root = Host.BootRoot();
var fsm = Host.Scene(out var scene, typeof(InitializeState));
var success = fsm.AddState("Title");
var failure = fsm.AddState("SteamFailure");
var init = fsm.states[0].behaviours[0];
Host.Link(init, "_onSuccess", success);
Host.Link(init, "_onFailure", failure);
SceneBlanks.Fill(scene);
// Gives InitializeState up to 10 frames to take either its success or its failure link.
EngineLoop.TickUntil(() => fsm.currentState != fsm.states[0], 10);
EngineLoop.Tick();
var save = Host.Resolve<SaveManager>(root);
Console.WriteLine($"boot: {fsm.currentState.name}, language {save.Current.Language}");

// The game scene: one song whose chart is the file, ticks 0.125 s apart.
SceneManager.LoadScene("Game");
var holder = Host.Resolve<OnePlaySaveHolder>(root);
holder.SetMusic(Host.Song(File.ReadAllText(args[0])));
if (args.Length > 1) holder.SelectedDifficulty = Enum.Parse<DifficultyType>(args[1], true);
var game = Host.GameScene(out var gameRoot);
EngineLoop.Tick();
var ended = false;
// Subscribed before the frame loop below, so an end raised during that loop is not missed.
Host.Get<GameLogic>(gameRoot.GetComponent<GameLifetimeScope>(), "_gameLogic").OnGameEnd.Subscribe(_ => ended = true);
// The cap is 60 * 60 * 10 = 36000 frames; a chart still running after that leads to exit code 2.
EngineLoop.TickUntil(() => ended, 60 * 60 * 10);
if (!ended)
{
    Console.Error.WriteLine($"the chart did not reach its End 'E' (state {game.currentState.name})");
    return 2;
}

var result = Host.Resolve<ResultHolder>(root);
Console.WriteLine($"difficulty: {holder.SelectedDifficulty}");
Console.WriteLine($"Perfect {result.GetResult(ResultType.Perfect)}  Good {result.GetResult(ResultType.Good)}  " +
                  $"Bad {result.GetResult(ResultType.Bad)}  Miss {result.GetResult(ResultType.Miss)}");
Console.WriteLine($"max combo: {result.GetResult(ResultType.MaxCombo)}");
Console.WriteLine($"score: {result.GetResult(ResultType.Score)} ({result.GetResult(ResultType.Rate)} %)");
Console.WriteLine($"rank: {holder.LatestMusicRank}");
Console.WriteLine($"clear type: {holder.LatestMusicClearType}");
Console.WriteLine($"save file: {MornSaveUtil.GetCoreFilePath()}");
return 0;
