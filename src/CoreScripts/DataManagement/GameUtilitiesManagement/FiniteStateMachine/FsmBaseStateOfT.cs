using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.FiniteStateMachine
{
    /// <summary>
    /// A state of a FiniteStateMachine&lt;T&gt;: StateParams is the machine's host as T.
    /// </summary>
    public abstract class FsmBaseState<T> : FsmBaseState where T : MonoBehaviour
    {
        public new T StateParams
        {
            get { return (T)base.StateParams; }
        }
    }
}
