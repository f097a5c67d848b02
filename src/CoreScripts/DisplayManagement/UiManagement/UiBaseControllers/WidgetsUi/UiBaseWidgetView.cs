using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi
{
    /// <summary>
    /// A part of a view (a tab, a list item) that its owner initialises.
    /// </summary>
    public class UiBaseWidgetView : MonoBehaviour
    {
        public void Initialize()
        {
            OnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }
    }
}
