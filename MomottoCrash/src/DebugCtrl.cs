/*
 * Opens the debug UI when a fixed five-key sequence is typed on the keyboard. VContainer calls
 * PostTick every frame, and that call advances or resets a progress index kept in a field.
 */
using System;
using MornBeat;
using MornDebug;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;
using VContainer.Unity;

namespace MomottoCrash
{
    public sealed class DebugCtrl : IPostTickable
    {
        [Inject] private SaveManager _saveManager;
        [Inject] private MornDebugUI _mornDebugUI;
        private MornBeatTimingInfo? _latestTimingInfo;
        private int _debugIndex;

        private readonly Key[] _debugKeys =
            { Key.D, Key.E, Key.B, Key.U, Key.G, }; // デバッグ用のキーの押し順を定義

        public void PostTick()
        {
            // The index is passed by ref so the static matcher can update this instance's progress
            // in place.
            Calculate(Keyboard.current, ref _debugIndex, _debugKeys, ShowDebugUI);
        }

        private static void Calculate(Keyboard keyboard, ref int index, Key[] keys, Action callback)
        {
            // Frames with no new key press leave progress alone, so pausing between keys does not
            // break the sequence.
            if (!keyboard.anyKey.wasPressedThisFrame)
            {
                return;
            }

            if (index < keys.Length && keyboard[keys[index]].wasPressedThisFrame)
            {
                index++;
                if (index == keys.Length)
                {
                    callback?.Invoke();
                    index = 0;
                }
            }
            else
            {
                // A wrong key sends progress back to zero, and that key is not counted as a new
                // start. For example, after D, E a press of D resets the index to 0, so D must be
                // pressed again.
                index = 0;
            }
        }

        private void ShowDebugUI()
        {
            _mornDebugUI.Show();
        }
    }
}
