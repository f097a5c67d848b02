using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    /// <summary>
    /// A paged list on its root: one screen per page of its adapter, laid out side by side by the
    /// root's grid for the player to slide through.
    /// </summary>
    public class UiSlideScreenView : MonoBehaviour
    {
        public static UiSlideScreenView Create(GameObject root)
        {
            return root.AddComponent<UiSlideScreenView>();
        }

        public void SetAdapter(SlideScreenAdapter adapter)
        {
            for (int page = 0; page < adapter.GetScreensCount(); page++)
            {
                GameObject screen = AssetResourcesManager.AddChildFromReference(gameObject, adapter.GetScreenPrefabName());
                adapter.InitializeScreenItem(screen);
                adapter.UpdateScreenItem(screen, page);
            }
        }

        /// <summary>
        /// The grid places the pages one page width apart on its next update.
        /// </summary>
        public void InitPageSelector()
        {
            GetComponent<UIGrid>().repositionNow = true;
        }
    }
}
