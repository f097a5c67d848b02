/*
 * Builds one page of list items. Initialize adds itemsCount copies of a prefab under the grid,
 * keeps them in creation order and asks the grid to lay them out again. The getters reach an item
 * by its place in that order.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    /// <summary>
    /// One screen of a paged list: its item views, made from one prefab and laid out by its grid.
    /// </summary>
    public class UiListItemScreenView : MonoBehaviour
    {
        [SerializeField]
        private UIGrid _itemsGrid;

        private readonly List<GameObject> _items = new List<GameObject>();

        public void Initialize(string itemPrefabName, int itemsCount)
        {
            // A second call appends more items to those already made.
            for (int i = 0; i < itemsCount; i++)
            {
                _items.Add(AssetResourcesManager.AddChildFromReference(_itemsGrid.gameObject, itemPrefabName));
            }

            _itemsGrid.repositionNow = true;
        }

        public List<GameObject> GetAllItems()
        {
            // This is the view's own list, so a caller that changes it changes the view's items.
            return _items;
        }

        public GameObject GetGameObjectAtPosition(int position)
        {
            // The position must run from 0 to the item count minus one, or the indexer throws
            // ArgumentOutOfRangeException.
            return _items[position];
        }

        public T GetItemAtPosition<T>(int position) where T : Component
        {
            return _items[position].GetComponent<T>();
        }
    }
}
