/*
 * Turns the raw "Press" and "Kick" actions into per-frame edge states (None, Start, Pressing, End)
 * and merges them with a second set of states driven by beat events for auto-play. UpdateInput
 * advances the real states once per call through UpdateState. OnBeat sets the debug states to
 * Start or End when notes arrive, and UpdateDebugInput then advances them over a 0.1 s hold or
 * while a cat hold lasts. Each public property is true when either the real state or the debug
 * state matches, so readers see auto-play and player input the same way.
 */
using MomottoCrash.Sound;
using MornInput;
using UnityEngine;

#nullable enable

namespace MomottoCrash
{
    public sealed class GameInputCalculator
    {
        private readonly IMornInput _input;
        private InputState _pressState = InputState.None;
        private InputState _kickState = InputState.None;
        private InputState _debugPressState = InputState.None;
        private InputState _debugKickState = InputState.None;
        private float _debugPressEndTime;
        private float _debugKickEndTime;
        /// <summary>
        /// Set by OnBeat so that the next UpdateDebugInput call skips once and leaves the freshly
        /// set states visible for that update.
        /// </summary>
        private bool _debugAnyInput;
        /// <summary>
        /// True between a Cat beat and a CatEnd beat, and it holds the debug press regardless of
        /// the time window.
        /// </summary>
        private bool _debugHasCat;

        public bool PressStart => _pressState == InputState.Start || _debugPressState == InputState.Start;
        public bool Pressing => _pressState == InputState.Pressing || _debugPressState == InputState.Pressing;
        public bool PressEnd => _pressState == InputState.End || _debugPressState == InputState.End;

        public bool KickStart => _kickState == InputState.Start || _debugKickState == InputState.Start;
        public bool Kicking => _kickState == InputState.Pressing || _debugKickState == InputState.Pressing;
        public bool KickEnd => _kickState == InputState.End || _debugKickState == InputState.End;
        public bool PausePressed => _input.IsPressedAny("Pause");

        public GameInputCalculator(IMornInput input)
        {
            _input = input;
        }

        public void OnBeat(BeatType beat)
        {
            if (beat.HasFlagNoBoxing(BeatType.NoteA))
            {
                _debugPressState = InputState.Start;
                // A note press lasts 0.1 s of game time. For example, a beat at 5.0 s keeps the
                // debug press held through 5.1 s.
                _debugPressEndTime = Time.time + 0.1f;
                _debugAnyInput = true;
            }

            if (beat.HasFlagNoBoxing(BeatType.NoteB))
            {
                _debugKickState = InputState.Start;
                _debugKickEndTime = Time.time + 0.1f;
                _debugAnyInput = true;
            }

            if (beat.HasFlagNoBoxing(BeatType.Cat))
            {
                // A cat start sets no end time, so the hold lasts until a CatEnd beat arrives.
                _debugPressState = InputState.Start;
                _debugHasCat = true;
                _debugAnyInput = true;
            }

            if (beat.HasFlagNoBoxing(BeatType.CatEnd))
            {
                _debugPressState = InputState.End;
                _debugHasCat = false;
                _debugAnyInput = true;
            }
        }

        public void UpdateDebugInput(bool isDebugMode)
        {
            // Outside debug mode the debug states are cleared so they cannot OR into the public
            // properties.
            if (!isDebugMode)
            {
                _debugAnyInput = false;
                _debugPressState = InputState.None;
                _debugKickState = InputState.None;
                return;
            }

            // The skipped update lets Start or End from OnBeat be read for one frame before the
            // state advances.
            if (_debugAnyInput)
            {
                _debugAnyInput = false;
                return;
            }

            if (_debugHasCat)
            {
                _debugPressState = InputState.Pressing;
            }
            else
            {
                // While the 0.1 s window is open the state is Pressing; once it has passed the
                // press ends for one frame and then stays None.
                if (Time.time <= _debugPressEndTime)
                {
                    _debugPressState = InputState.Pressing;
                }
                else
                {
                    // Start or Pressing becomes End for one update, and End becomes None on the
                    // following update.
                    _debugPressState = _debugPressState is InputState.End or InputState.None ? InputState.None : InputState.End;
                }
            }

            if (Time.time <= _debugKickEndTime)
            {
                _debugKickState = InputState.Pressing;
            }
            else
            {
                // Same decay as the press: End for one update after the 0.1 s window, then None.
                _debugKickState = _debugKickState is InputState.End or InputState.None ? InputState.None : InputState.End;
            }
        }

        public void UpdateInput()
        {
            var pressStart = _input.IsPressedAny("Press");
            var kickStart = _input.IsPressedAny("Kick");
            var pressPressing = _input.IsPressingAny("Press");
            var kickPressing = _input.IsPressingAny("Kick");

            _pressState = UpdateState(_pressState, pressPressing, pressStart);
            _kickState = UpdateState(_kickState, kickPressing, kickStart);
        }

        /// <summary>
        /// Advances one action's edge state per frame. Holding for three frames and then releasing
        /// gives None, Start, Pressing, Pressing, End, None. A fresh press reported while Pressing
        /// restarts at Start. A press seen during End goes straight back to Start.
        /// </summary>
        private static InputState UpdateState(InputState prevState, bool currentPressing, bool startPressing)
        {
            switch (prevState)
            {
                case InputState.None:
                    return currentPressing ? InputState.Start : InputState.None;
                case InputState.Start:
                    return currentPressing ? InputState.Pressing : InputState.End;
                case InputState.Pressing:
                    if (startPressing) return InputState.Start;
                    return currentPressing ? InputState.Pressing : InputState.End;
                case InputState.End:
                    return currentPressing ? InputState.Start : InputState.None;
                default: throw new System.ArgumentOutOfRangeException();
            }
        }
        
        private enum InputState
        {
            None,
            Start,
            Pressing,
            End,
        }
    }
}
