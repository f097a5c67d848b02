/*
 * Runs one state at a time. Each GoTo calls Exit on the old state and installs the new one. It
 * then hands the new state the shared MonoBehaviour and a back-reference to this machine, runs
 * Initialize, raises OnStateChanged and finally calls Enter. Because states hold Fsm, a transition
 * can start from inside a state's own method.
 */
using System;
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.FiniteStateMachine
{
    public abstract class FiniteStateMachine
    {
        protected Action<FiniteStateMachine> OnStateChanged;
        /// <summary>
        /// Starts as an empty state so the first GoTo can call Exit without a null check.
        /// </summary>
        protected FsmBaseState _state = new ZeroState();

        protected FiniteStateMachine(MonoBehaviour mainObject)
        {
            StateParams = mainObject;
        }

        protected MonoBehaviour StateParams { get; set; }

        public FsmBaseState CurrentState
        {
            get { return _state; }
        }

        public void GoTo<TStateType>() where TStateType : FsmBaseState, new()
        {
            var state = new TStateType();
            
            GoTo(state);
        }

        /// <summary>
        /// OnStateChanged fires after Initialize but before Enter, so listeners see the new state
        /// set up but not yet entered.
        /// </summary>
        public void GoTo(FsmBaseState newState)
        {
            _state.Exit();
            _state = newState;
            _state.StateParams = StateParams;
            _state.Fsm = this;
            _state.Initialize();
            
            if (OnStateChanged != null)
            {
                OnStateChanged(this);
            }
            
            _state.Enter();
        }

        public Type CurrentStateType
        {
            get { return _state.GetType(); }
        }

        public abstract void Activate();
        
        public class ZeroState : FsmBaseState
        {
            public override void Enter() { }
            public override void Exit() { }
        }
    }
    
}
