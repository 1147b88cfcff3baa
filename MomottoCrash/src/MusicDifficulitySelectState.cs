/*
 * Handles input while a song's difficulty is chosen on the music select screen. Each frame it
 * checks the option key first. It then checks up and down, which step the difficulty stored in
 * OnePlaySaveHolder and refresh MusicSelectState's display. Last it checks submit and cancel,
 * which move to the next or previous state. Each change and each move plays a sound effect.
 */
using System;
using Arbor;
using MornGlobal;
using MornSound;
using MornUtil;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class MusicDifficulitySelectState : StateBehaviour
    {
        [Inject] private CommonSeSource _seSource;
        [Inject] private CommonVoiceSource _voiceSource;
        [Inject] private OnePlaySaveHolder _saveHolder;
        [Inject] private IVoiceGetter _voiceGetter;
        [Inject] private SaveManager _saveManager;

        [SerializeField] private InputActionReference _up;
        [SerializeField] private InputActionReference _down;
        [SerializeField] private InputActionReference _option;
        [SerializeField] private StateLink _next;
        [SerializeField] private StateLink _previous;
        [SerializeField] private StateLink _goOption;

        [SerializeField] private MusicSelectState _selectState;

        private void Start()
        {
        }

        public override void OnStateBegin()
        {
        }

        public override void OnStateUpdate()
        {
            // The option transition ends the frame, so submit or cancel in the same frame cannot
            // fire a second Transition.
            if (_option.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                Transition(_goOption);
                return;
            }

            // Tutorial songs keep their difficulty: up and down are ignored, while submit and
            // cancel still work.
            if (!_saveHolder.LatestMusic.isTutorial)
            {
                if (_up.action.WasPerformedThisFrame())
                {
                    // Up moves toward Easy, going Hard to Normal to Easy; at Easy the step is
                    // refused and only the change sound plays.
                    if (_saveHolder.SelectedDifficulty == DifficultyType.Easy)
                    {
                        _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                    }
                    else
                    {
                        _saveHolder.SelectedDifficulty = _saveHolder.SelectedDifficulty switch
                        {
                            DifficultyType.Easy => DifficultyType.Hard,
                            DifficultyType.Normal => DifficultyType.Easy,
                            DifficultyType.Hard => DifficultyType.Normal,
                            _ => throw new ArgumentOutOfRangeException()
                        };

                        // Called after the holder is updated, so the new value is already stored
                        // when the select screen is told of the change.
                        _selectState.ChangeDifficulity();
                        _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                    }
                }

                if (_down.action.WasPerformedThisFrame())
                {
                    // Down moves toward Hard, going Easy to Normal to Hard; at Hard only the sound
                    // plays and nothing changes.
                    if (_saveHolder.SelectedDifficulty == DifficultyType.Hard)
                    {
                        _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                    }
                    else
                    {
                        _saveHolder.SelectedDifficulty = _saveHolder.SelectedDifficulty switch
                        {
                            DifficultyType.Easy => DifficultyType.Normal,
                            DifficultyType.Normal => DifficultyType.Hard,
                            DifficultyType.Hard => DifficultyType.Easy,
                            _ => throw new ArgumentOutOfRangeException()
                        };

                        _selectState.ChangeDifficulity();
                        _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                    }
                }
            }

            if (MornUGUIGlobal.I.InputSubmit.WasPerformedThisFrame())
            {
                // Plays a random clip from the selected character's Go voices along with the big
                // submit sound.
                _voiceSource.Play(_voiceGetter.Get(_saveHolder.SelectedCharacter).Go.RandomValue());
                _seSource.Play(MomottoGlobal.I.ButtonSubmitBigClip);
                Transition(_next);
            }

            // Cancel returns to the previous state; nothing here resets the chosen difficulty, so
            // it stays in the holder.
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                Transition(_previous);
            }
        }
    }
}
