/*
 * Holds one piece of furniture's saved state and converts it to and from a JSON object. The item
 * is stored by its first name and looked up again in ItemBasePool when loading. The free flag,
 * room id, world position and Euler rotation are stored as plain fields.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems
{
    /// <summary>
    /// Save model for <see cref="FurnitureItemPlacedController"/>
    /// </summary>
    public class FurnitureItemPlacedSaveModel
    {
        private const string ItemNameField = "item_name";
        private const string IsFreeField = "is_free";
        private const string ParentRoomIdField = "parent_room_id";
        private const string PositionField = "position";
        private const string RotationField = "rotation";
        
        public ItemBase Item;
        public bool IsFree;
        public string ParentRoomId;
        public Vector3 Position;
        public Vector3 Rotation;

        /// <summary>
        /// With no JSON every field keeps its default, and the controller then fills the model in
        /// itself.
        /// </summary>
        public FurnitureItemPlacedSaveModel(JSONObject saveData = null)
        {
            if (saveData != null)
            {
                // The item is resolved by name through ItemBasePool, so the saved name must match
                // an item that the pool knows.
                Item = ItemBasePool.Instance.GetItem(saveData.GetStringField(ItemNameField));
                IsFree = saveData.GetBoolField(IsFreeField);
                ParentRoomId = saveData.GetStringField(ParentRoomIdField);
                Position = saveData.GetVector3Field(PositionField);
                Rotation = saveData.GetVector3Field(RotationField);
            }
        }
        
        public JSONObject GetSerializedJson()
        {
            var saveData = new JSONObject();
            
            // Writes the item's first name, which is the key the constructor looks up; Item must
            // be set and must have at least one name.
            saveData.AddField(ItemNameField, Item.Names[0]);
            saveData.AddField(IsFreeField, IsFree);
            // An empty string here stands for an item with no room.
            saveData.AddField(ParentRoomIdField, ParentRoomId);
            saveData.AddVector3(Position, PositionField);
            saveData.AddVector3(Rotation, RotationField);

            return saveData;
        }
    }
}
