using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.FiniteStateMachine
{
    /// <summary>
    /// A state machine whose host is typed, so its states get a typed StateParams.
    /// </summary>
    public abstract class FiniteStateMachine<T> : FiniteStateMachine where T : MonoBehaviour
    {
        protected FiniteStateMachine(T mainObject) : base(mainObject)
        {
        }
    }
}
