/*
 * Base for states driven by FiniteStateMachine. The machine fills StateParams and Fsm before
 * calling Initialize, and GoTo forwards to that machine, so a state can only switch after a
 * machine has installed it.
 */
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.FiniteStateMachine
{
    public abstract class FsmBaseState
    {
        public MonoBehaviour StateParams;

        public FiniteStateMachine Fsm;

        public virtual void Initialize() { }
        public virtual void Enter() { }
        public virtual void ManualUpdate(float delta) {}
        public virtual void Exit() { }

        public void GoTo<TStateType>() where TStateType : FsmBaseState, new()
        {
            Fsm.GoTo<TStateType>();
        }

        public void GoTo(FsmBaseState state)
        {
            Fsm.GoTo(state);
        }
    }
}
