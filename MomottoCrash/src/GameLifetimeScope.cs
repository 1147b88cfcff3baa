/*
 * Builds the dependency container for the game scene: it registers the scene's serialized
 * components and settings as instances, and it registers GameLogic as a singleton. Each frame it
 * advances the input calculator, auto-play input first and then real input. It also holds
 * NoteConverter, a serializable set of note positions: a fixed press point, a random resting
 * point, and a mapping from a 2D x onto a 3D path between two points.
 */
using System;
using MomottoCrash.Sound;
using MornGlobal;
using MornUtil;
using UnityEngine;
using VContainer;
using VContainer.Unity;

#nullable enable

namespace MomottoCrash
{
    public sealed class GameLifetimeScope : MornLifetimeScope
    {
        [Serializable]
        public class NoteConverter
        {
            public float PressX = -14f;
            public float LeftX = -25f;
            public float RightX = 25f;
            public float NoteY = -4f;
            public float NoteZ = 1f;

            [SerializeField] private Vector3 _from;
            [SerializeField] private Vector3 _to;
            [SerializeField] private Vector2 _xRange;
            [SerializeField] private Vector2 _angleRange;
            [SerializeField] private Vector3 _remainCenter;
            [SerializeField] private Vector2 _remainRange;
            [SerializeField] private Vector3 _remainMin;
            [SerializeField] private Vector3 _remainMax;

            public Vector3 GetPressPosition()
            {
                // Every call returns the same point, built from the public PressX, NoteY and NoteZ
                // fields.
                return new Vector3(PressX, NoteY, NoteZ);
            }

            public Vector3 GetRemainPosition()
            {
                // The angle is in degrees, drawn from _angleRange.
                var angle = _angleRange.GetRandomValue();
                var dir = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                var range = _remainRange.GetRandomValue();
                var pos = _remainCenter + dir * range;
                // Each axis is drawn independently between _remainMin and _remainMax, and this box
                // point is what the method returns.
                var x = UnityEngine.Random.Range(_remainMin.x, _remainMax.x);
                var y = UnityEngine.Random.Range(_remainMin.y, _remainMax.y);
                var z = UnityEngine.Random.Range(_remainMin.z, _remainMax.z);
                return new Vector3(x, y, z);
            }

            /// <summary>
            /// xRate mirrors the start point's x between -_from.x and _from.x, so xRate 0.5 centers
            /// it at 0. t places origin.x within _xRange, and LerpUnclamped extrapolates beyond it.
            /// With _xRange (-25, 25), x 0 gives t 0.5, the midpoint, and x -35 gives t -0.2, just
            /// past the start point. Equal _xRange ends divide by zero.
            /// </summary>
            public Vector3 ConvertTo3d(Vector3 origin, float xRate)
            {
                var from = _from;
                from.x = Mathf.Lerp(-_from.x, _from.x, xRate);
                var t = (origin.x - _xRange.x) / (_xRange.y - _xRange.x);
                return Vector3.LerpUnclamped(from, _to, t);
            }
        }

        [UnityEngine.SerializeField] private CharacterAffinityPointConfig _characterAffinityPointConfig = default!;
        [UnityEngine.SerializeField] private CutInController _cutInController = default!;
        [UnityEngine.SerializeField] private FaceController _faceController = default!;
        [UnityEngine.SerializeField] private GameService _gameService = default!;
        [UnityEngine.SerializeField] private GameSettings _gameSettings = default!;
        [UnityEngine.SerializeField] private GirlController _girlController = default!;
        [UnityEngine.SerializeField] private MomottoBeatConverter _momottoBeatConverter = default!;
        [UnityEngine.SerializeField] private NoteConverter _noteConverter = default!;
        [UnityEngine.SerializeField] private NoteObjectPool _noteObjectPool = default!;
        [UnityEngine.SerializeField] private GameLogicNotesHelper _notesHelper = default!;
        [Inject] private GameInputCalculator _gameInputCalculator = default!;
        [Inject] private GameLogic _gameLogic = default!;

        protected override void Configure(IContainerBuilder builder)
        {
            // The base registrations are kept, and the scene's own instances are added after them.
            base.Configure(builder);
            builder.RegisterInstance(_characterAffinityPointConfig);
            builder.RegisterInstance(_cutInController);
            builder.RegisterInstance(_faceController);
            builder.RegisterInstance(_gameService);
            builder.RegisterInstance(_gameSettings);
            builder.RegisterInstance(_girlController);
            builder.RegisterInstance(_momottoBeatConverter);
            builder.RegisterInstance(_noteConverter);
            builder.RegisterInstance(_noteObjectPool);
            builder.RegisterInstance(_notesHelper);
            // The container constructs GameLogic once for this scope and fills its dependencies
            // from the registrations above.
            builder.Register<GameLogic>(Lifetime.Singleton);
        }

        private void Update()
        {
            // Debug input is advanced before real input each frame. The public input properties
            // combine both states, so they are read consistently after this pair of calls.
            _gameInputCalculator.UpdateDebugInput(_gameLogic.DebugAutoPlayMode);
            _gameInputCalculator.UpdateInput();
        }
    }
}
