// Library replacement (working): a small Arbor state machine. States hold StateBehaviours on the FSM's
// GameObject; Transition is reserved and taken at the end of the frame's state-machine step (the first
// reservation in a frame wins); OnStateUpdate never runs in the frame a state was entered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Arbor
{
    /// <summary>A link to a state; the host connects it by setting Target.</summary>
    [Serializable]
    public class StateLink
    {
        public State Target;
    }

    public sealed class State
    {
        internal readonly List<StateBehaviour> Behaviours = new();

        internal State(ArborFSM fsm, string name)
        {
            StateMachine = fsm;
            this.name = name;
        }

        public string name { get; }
        public ArborFSM StateMachine { get; }
        public IReadOnlyList<StateBehaviour> behaviours => Behaviours;
    }

    public class StateBehaviour : MonoBehaviour
    {
        private CancellationTokenSource _endCts = new();
        internal State OwnState;

        public CancellationToken CancellationTokenOnEnd => _endCts.Token;
        public State state => OwnState;

        public virtual void OnStateBegin()
        {
        }

        public virtual void OnStateUpdate()
        {
        }

        public virtual void OnStateEnd()
        {
        }

        public bool Transition(StateLink link)
        {
            if (link?.Target == null || OwnState == null || OwnState.StateMachine.currentState != OwnState) return false;
            return OwnState.StateMachine.Reserve(link.Target);
        }

        internal void Begin()
        {
            _endCts = new CancellationTokenSource();
            OnStateBegin();
        }

        internal void End()
        {
            OnStateEnd();
            _endCts.Cancel();
        }
    }

    public class ArborFSM : MonoBehaviour
    {
        private static readonly List<ArborFSM> _all = new();
        private readonly List<State> _states = new();
        private State _reserved;
        private int _enteredFrame;

        static ArborFSM()
        {
            EngineLoop.StateMachineStep += StepAll;
            EngineLoop.OnReset += () => _all.Clear();
        }

        public State currentState { get; private set; }
        public State startState { get; set; }
        public IReadOnlyList<State> states => _states;

        /// <summary>Host API: adds a state holding the given behaviours (components of this GameObject).</summary>
        public State AddState(string stateName, params StateBehaviour[] behaviours)
        {
            var s = new State(this, stateName);
            foreach (var b in behaviours)
            {
                b.OwnState = s;
                b.enabled = false;
                s.Behaviours.Add(b);
            }

            _states.Add(s);
            startState ??= s;
            return s;
        }

        private void Awake()
        {
            _all.Add(this);
        }

        private void Start()
        {
            if (currentState == null && startState != null) Enter(startState);
        }

        private void OnDestroy()
        {
            _all.Remove(this);
            if (currentState == null) return;
            foreach (var b in currentState.Behaviours) b.End();
            currentState = null;
        }

        internal bool Reserve(State target)
        {
            if (_reserved != null) return false;
            _reserved = target;
            return true;
        }

        private static void StepAll()
        {
            foreach (var fsm in _all.ToArray())
            {
                if (fsm != null && fsm.isActiveAndEnabled) fsm.Step();
            }
        }

        private void Step()
        {
            if (currentState != null && Time.frameCount > _enteredFrame)
            {
                foreach (var b in currentState.Behaviours.ToArray())
                {
                    if (currentState == b.OwnState && b.enabled) b.OnStateUpdate();
                }
            }

            if (_reserved == null) return;
            var next = _reserved;
            _reserved = null;
            if (currentState != null)
            {
                foreach (var b in currentState.Behaviours)
                {
                    b.End();
                    b.enabled = false;
                }
            }

            Enter(next);
        }

        private void Enter(State s)
        {
            currentState = s;
            _enteredFrame = Time.frameCount;
            foreach (var b in s.Behaviours)
            {
                b.enabled = true;
                b.Begin();
                if (currentState != s) break;
            }
        }
    }
}
