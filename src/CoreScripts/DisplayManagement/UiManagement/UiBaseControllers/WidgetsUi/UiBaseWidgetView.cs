using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi
{
    /// <summary>
    /// A part of a view (a tab, a list item) that its owner initialises and refreshes; it hears
    /// each time it is enabled.
    /// </summary>
    public class UiBaseWidgetView : MonoBehaviour
    {
        public void Initialize()
        {
            OnInitialize();
        }

        public void RefreshView()
        {
            OnRefreshView();
        }

        private void OnEnable()
        {
            OnWidgetEnable();
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnWidgetEnable()
        {
        }

        protected virtual void OnRefreshView()
        {
        }
    }
}
