using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi
{
    /// <summary>
    /// A part of a view (a tab, a list item) that its owner initialises; it hears each time it is
    /// enabled. OnRefreshView is for the owner that refreshes its widgets.
    /// </summary>
    public class UiBaseWidgetView : MonoBehaviour
    {
        public void Initialize()
        {
            OnInitialize();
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
