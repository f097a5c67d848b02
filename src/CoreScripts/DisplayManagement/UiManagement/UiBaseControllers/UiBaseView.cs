using System.Collections.Generic;
using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers
{
    /// <summary>
    /// A view made from its prefab by the UiScreenController: initialised with its show
    /// parameters, updated every frame while it exists, shown, hidden and destroyed.
    /// </summary>
    public class UiBaseView : MonoBehaviour
    {
        public void Initialize(Dictionary<string, object> showParams)
        {
            OnInitialize(showParams);
        }

        public virtual void ManualUpdate(float deltaTime)
        {
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            OnHide();
        }

        public void ManualDestroy()
        {
            Destroy(gameObject);
        }

        protected virtual void OnInitialize(Dictionary<string, object> showParams)
        {
        }

        protected virtual void OnHide()
        {
        }
    }
}
