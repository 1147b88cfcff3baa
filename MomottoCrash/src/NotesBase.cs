/*
 * Holds the timing and lifetime of one chart note and binds it to a pooled visual only while on
 * screen. Each frame UpdateNotes turns the time left before the press into an x position. It rents
 * or returns a visual and places it through the converter. An outcome method marks the note
 * calculated, awaits the visual's effect and returns it. After that, UpdateNotes and further
 * outcome calls do nothing.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MomottoCrash
{
    [System.Serializable]
    public abstract class NotesBase
    {
        /// <summary>
        /// A random value from 0 to 1, fixed per note and passed to the converter's 3D mapping.
        /// </summary>
        public readonly float XRate;
        public readonly float PressTime;
        public readonly float NodeSpeed;
        public readonly NoteType NoteType;
        private readonly NoteObjectPool _noteObjectPool;
        private readonly GameLifetimeScope.NoteConverter _converter;
        private readonly CharacterType _characterType;

        private NoteObject _note;

        /// <summary>
        /// Set by the first outcome call and never cleared; it stops renting and makes later
        /// outcomes return at once.
        /// </summary>
        private bool _isCalculated;
        public TimingType Timing { get; private set; }

        public Vector3 PerfectPosition => _converter.GetPressPosition();

        public NotesBase(float pressTime, float nodeSpeed, NoteType noteType, NoteObjectPool noteObjectPool,
            GameLifetimeScope.NoteConverter converter, CharacterType characterType)
        {
            XRate = Random.Range(0f, 1f);
            PressTime = pressTime;
            NodeSpeed = nodeSpeed;
            NoteType = noteType;
            _noteObjectPool = noteObjectPool;
            _converter = converter;
            _characterType = characterType;
        }

        /// <summary>
        /// Linear scroll that reaches PressX exactly at PressTime. With PressX 0, speed 5 and the
        /// press 0.4 s away, x is 2; after the press time x goes below PressX.
        /// </summary>
        public float GetX(float currentTime)
        {
            return _converter.PressX + (PressTime - currentTime) * NodeSpeed;
        }

        public float DifTime(float currentTime)
        {
            return PressTime - currentTime;
        }

        /// <summary>
        /// Sends the visual to the pool method matching the note type; a null visual means nothing
        /// is rented.
        /// </summary>
        private void Return()
        {
            if (_note == null) return;
            switch (NoteType)
            {
                case NoteType.PressNote:
                    _noteObjectPool.ReturnSoulA(_note);
                    break;
                case NoteType.KickNote:
                    _noteObjectPool.ReturnSoulB(_note);
                    break;
                case NoteType.Cat:
                    _noteObjectPool.ReturnCat(_note);
                    break;
            }

            // ReSharper disable once Unity.InefficientPropertyAccess
            _note = null;
        }


        public void UpdateNotes(float currentTime)
        {
            if (_isCalculated) return;


            var x = GetX(currentTime);

            if (IsInDisplay(x))
            {
                if (_note == null)
                {
                    _note = NoteType switch
                    {
                        NoteType.PressNote => _noteObjectPool.RentSoulA(),
                        NoteType.KickNote => _noteObjectPool.RentSoulB(),
                        _ => _noteObjectPool.RentCat(_characterType)
                    };
                }

                var position = new Vector3(x, _converter.NoteY, _converter.NoteZ);
                var position3d = _converter.ConvertTo3d(position, XRate);
                _note.UpdateNote(PressTime);
                _note.UpdatePosition(position3d);

                // A note still ahead of its press time sits on the back layer; once that time
                // passes it moves to the front.
                if (DifTime(currentTime) > 0)
                {
                    _note.SetBack();
                }
                else
                {
                    _note.SetFront();
                }
            }
            else
            {
                // Leaving the display range returns the visual, so the note rents a fresh one if
                // it comes back into range.
                Return();
            }
        }


        public async UniTask Press(TimingType timing, CancellationToken cancellationToken)
        {
            if (_isCalculated) return;
            // The timing and the flag are set before awaiting, so a second call during the effect
            // is ignored.
            Timing = timing;

            _isCalculated = true;

            var tasks = new List<UniTask>
            {
                _note.CrashAsync(cancellationToken)
            };

            // Cancellation is swallowed so the visual is still returned if the token fires
            // mid-effect.
            await UniTask.WhenAll(tasks).SuppressCancellationThrow();

            Return();
        }

        public async UniTask PassedMiss(CancellationToken cancellationToken)
        {
            if (_isCalculated) return;
            Timing = TimingType.Miss;

            _isCalculated = true;

            var tasks = new List<UniTask>
            {
                _note.PassedMissAsync(cancellationToken)
            };

            await UniTask.WhenAll(tasks).SuppressCancellationThrow();

            Return();
        }

        public async UniTask ValidInput(CancellationToken cancellationToken)
        {
            if (_isCalculated) return;
            Timing = TimingType.Miss;

            _isCalculated = true;

            var tasks = new List<UniTask>
            {
                _note.ValidInputAsync(cancellationToken)
            };

            await UniTask.WhenAll(tasks).SuppressCancellationThrow();

            Return();
        }

        public void Sit()
        {
            _note.Sit();
        }
        public bool IsInDisplayByTime(float currentTime)
        {
            return IsInDisplay(GetX(currentTime));
        }

        private bool IsInDisplay(float x)
        {
            // Both bounds are exclusive: x exactly at LeftX or RightX counts as off screen.
            return x > _converter.LeftX && x < _converter.RightX;
        }
    }
}
