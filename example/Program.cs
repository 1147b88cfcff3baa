using System;
using Example;
using MomottoCrash;
using MornSave;
using UnityEngine;

// The start: boots the root scope as the engine would, then runs the boot state machine.
Host.NewWorld(Environment.GetEnvironmentVariable("MOMOTTO_DATA"));
var root = Host.BootRoot();
var fsm = Host.Scene(out var scene, typeof(InitializeState));
var success = fsm.AddState("Title");
var failure = fsm.AddState("SteamFailure");
var init = fsm.states[0].behaviours[0];
Host.Link(init, "_onSuccess", success);
Host.Link(init, "_onFailure", failure);
SceneBlanks.Fill(scene);
EngineLoop.TickUntil(() => fsm.currentState != fsm.states[0], 10);
EngineLoop.Tick();

var save = Host.Resolve<SaveManager>(root);
Console.WriteLine($"state: {fsm.currentState.name}");
Console.WriteLine($"language: {save.Current.Language}");
Console.WriteLine($"save file: {MornSaveUtil.GetCoreFilePath()}");
