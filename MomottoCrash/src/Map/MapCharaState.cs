/*
 * Controls the focused map character. On entry it makes that character the camera target and the
 * service's current character and step, saves it as the last focused character, highlights its
 * step, and shows the step's cut-scene title. Each update it sets the idle flag after three
 * minutes without movement, and leaves for the change or submit state on those inputs. Otherwise
 * it moves one step in a held direction, no faster than the service's MoveTime allows. Directions
 * are checked in the order up, down, left, right, so at most one move happens per update.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapCharaState : StateBehaviour
    {
        [SerializeField]
        private MapCharaMono _moveChara;

        [SerializeField]
        private StateLink _changeState;

        [SerializeField]
        private StateLink _submitState;

        [Inject]
        private MapLifetimeScope.MapService _service;

        [Inject]
        private InputUtil _input;

        [Inject]
        private SaveManager _saveManager;

        [Inject]
        private CommonSeSource _seSource;

        /// <summary>
        /// Earliest Time.time at which a held direction may move again. It starts at 0, so the
        /// first move is immediate.
        /// </summary>
        private float _nextMoveTime;
        /// <summary>
        /// Reset on entry and on each move. Change and submit presses do not reset it.
        /// </summary>
        private float _lastInputTime;
        /// <summary>
        /// Seconds: 3 * 60 = 180, the idle span before NoInput is set.
        /// </summary>
        private const float NoInputTime = 3 * 60;

        public override void OnStateBegin()
        {
            _lastInputTime = Time.time;
            _service.Camera.Follow = _moveChara.transform;
            _service.CurrentChara.Value = _moveChara;
            _service.CurrentStepRp.Value = _moveChara.CurrentStep;
            _saveManager.Current.MapData.LastFocusChara = _moveChara.CharaType;
            _saveManager.Save();
            _moveChara.CurrentStep.ShowStep(true, _moveChara.CharaType);
            UpdateUI();
        }

        /// <summary>
        /// Syncs the service's current step and writes that step's cut-scene title, in the saved
        /// language, into the frame UI. It is called on entry and after every move.
        /// </summary>
        private void UpdateUI()
        {
            _service.CurrentStepRp.Value = _moveChara.CurrentStep;
            var title = _moveChara.CurrentStep.CutSceneInfo.GetTitle(_saveManager.Current.Language);
            _service.Frame.SetText(title);
        }

        public override void OnStateUpdate()
        {
            // Example: after entering at t = 10 with no movement, NoInput turns true from about t
            // = 190 and back to false after the next move.
            if (Time.time - _lastInputTime > NoInputTime)
            {
                _moveChara.NoInput = true;
            }
            else
            {
                _moveChara.NoInput = false;
            }

            // Change and submit are checked before the move cooldown, so they respond even while a
            // move is cooling down.
            if (_input.ChangePressed)
            {
                _moveChara.CurrentStep.ShowStep(false, _moveChara.CharaType);
                _seSource.Play(_service.CharaChange);
                Transition(_changeState);
                return;
            }

            if (_input.SubmitPressed)
            {
                Transition(_submitState);
                return;
            }

            if (Time.time < _nextMoveTime)
            {
                return;
            }

            // A held direction only moves where the matching CanX check allows it. Each move
            // restarts the idle timer and the cooldown. Example: with MoveTime 0.2 and up held
            // from t = 5, moves happen on the first updates at or after 5, 5.2, 5.4, and so on.
            if (_input.UpPressing && _moveChara.CurrentStep.CanUp())
            {
                _lastInputTime = Time.time;
                _seSource.Play(_service.CharaMove);
                _moveChara.SetStep(_moveChara.CurrentStep.UpStep.Index);
                _nextMoveTime = Time.time + _service.MoveTime;
                UpdateUI();
            }
            else if (_input.DownPressing && _moveChara.CurrentStep.CanDown())
            {
                _lastInputTime = Time.time;
                _seSource.Play(_service.CharaMove);
                _moveChara.SetStep(_moveChara.CurrentStep.DownStep.Index);
                _nextMoveTime = Time.time + _service.MoveTime;
                UpdateUI();
            }
            else if (_input.LeftPressing && _moveChara.CurrentStep.CanLeft())
            {
                _lastInputTime = Time.time;
                _seSource.Play(_service.CharaMove);
                _moveChara.SetStep(_moveChara.CurrentStep.LeftStep.Index);
                _nextMoveTime = Time.time + _service.MoveTime;
                UpdateUI();
            }
            else if (_input.RightPressing && _moveChara.CurrentStep.CanRight())
            {
                _lastInputTime = Time.time;
                _seSource.Play(_service.CharaMove);
                _moveChara.SetStep(_moveChara.CurrentStep.RightStep.Index);
                _nextMoveTime = Time.time + _service.MoveTime;
                UpdateUI();
            }
        }

        /// <summary>
        /// Clears the idle flag, so a character left through change or submit does not stay marked
        /// idle.
        /// </summary>
        public override void OnStateEnd()
        {
            _moveChara.NoInput = false;
        }
    }
}
