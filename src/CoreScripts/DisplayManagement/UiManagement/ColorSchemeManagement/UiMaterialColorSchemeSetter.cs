/*
 * Applies the scheme color named by _widgetType to the first material of this object's
 * MeshRenderer on enable, except under the "default" scheme.
 */
using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.ColorSchemeManagement
{
    public class UiMaterialColorSchemeSetter : MonoBehaviour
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

                MeshRenderer renderer = GetComponent<MeshRenderer>();
                if (renderer != null)
                {
                    // Reading materials gives this renderer its own material copies, so shared
                    // materials are not changed.
                    renderer.materials[0].color = color;
                }
            }
        }
    }
}
