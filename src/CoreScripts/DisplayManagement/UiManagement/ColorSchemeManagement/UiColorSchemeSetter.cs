/*
 * Recolors this object's UIWidget with the scheme color named by _widgetType each time the object
 * is enabled. Under the "default" scheme, the widget keeps its own color.
 */
using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.ColorSchemeManagement
{
    public class UiColorSchemeSetter : MonoBehaviour
    {
        [SerializeField] private string _widgetType;

        private void OnEnable()
        {
            ApplyColorScheme();
        }

        public void ApplyColorScheme()
        {
            if (GameColorSchemesData.GetCurrentScheme().Name != "default")
            {
                Color color = GameColorSchemesData.GetColor(_widgetType);
                UIWidget widget = GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.color = color;
                }
            }
        }
    }
}
