/*
 * Represents an item mounted on an InteriorPlacer that can be sold back. Initialize must be called
 * before use, because Price and Sell read the item, the free flag and the placer it sets.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems
{
    public class InteriorPlacerItemPlacedController : MonoBehaviour, ISaleObject
    {
        private ItemBase _mainItem;
        private bool _isFree;
        
        /// <summary>
        /// 75% of the shop price truncated to int, e.g. 99 gives 74.25 and then 74. Free items and
        /// the null item give 0.
        /// </summary>
        public int Price => !_isFree && _mainItem != ItemBase.ItemBaseNull ? (int)(0.75f * _mainItem.BaseProperties.ShopPrice.Value) : 0;
        public InteriorPlacer Placer { get; private set; }
        
        public void Initialize(InteriorPlacer placer, ItemBase mainItem, bool isFree)
        {
            Placer = placer;
            _mainItem = mainItem;
            _isFree = isFree;
        }

        public ItemBase GetMainItem()
        {
            return _mainItem;
        }

        /// <summary>
        /// The room id is read before the events and destruction. "removed_object" makes the owning
        /// placer drop its reference, and the room receives "ItemRemoved" with its id or an empty
        /// string. This method always returns true.
        /// </summary>
        public bool Sell()
        {
            var parentRoomId = Placer.ParentRoom != null ? Placer.ParentRoom.UniqueId : string.Empty;

            EventBus.Instance.Publish(Topic.InteriorPlacerUpdateEvents, new BaseEventBusMessage(Topic.InteriorPlacerUpdateEvents, "removed_object", this));
            EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "ItemRemoved", parentRoomId));
            
            Destroy(gameObject);

            return true;
        }
    }
}
