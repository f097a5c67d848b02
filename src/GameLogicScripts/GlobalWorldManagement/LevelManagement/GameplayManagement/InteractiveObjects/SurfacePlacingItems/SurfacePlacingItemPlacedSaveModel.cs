/*
 * Holds the saved state of one surface-placed item and converts it to and from a JSONObject. With
 * save data, the constructor reads each field by key; without it, all fields keep their defaults.
 * GetSerializedJson writes the same keys back. The item is stored by its first name and resolved
 * through ItemBasePool on load, so the pool must know that name before the data is read.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems
{
    public class SurfacePlacingItemPlacedSaveModel
    {
        public ItemBase Item;
        public bool IsFree;
        public string ParentRoomId;
        public Vector3 Position;
        public Vector3 Rotation;

        public int PaintBucketRetriesLeft;

        public SurfacePlacingItemPlacedSaveModel(JSONObject saveData = null)
        {
            if (saveData != null)
            {
                // Looks the item up by the name written at serialization, which is Names[0] of the
                // item that was saved.
                Item = ItemBasePool.Instance.GetItem(saveData.GetStringField("item_name"));
                IsFree = saveData.GetBoolField("is_free");
                ParentRoomId = saveData.GetStringField("parent_room_id");
                Position = saveData.GetVector3Field("position");
                Rotation = saveData.GetVector3Field("rotation");
                PaintBucketRetriesLeft = saveData.GetIntField("paint_bucket_retries_left");
            }
        }

        /// <summary>
        /// Item must be set before this runs, because its first name is the only item data that is
        /// written.
        /// </summary>
        public virtual JSONObject GetSerializedJson()
        {
            JSONObject result = new JSONObject();
            result.AddField("item_name", Item.Names[0]);
            result.AddField("is_free", IsFree);
            result.AddField("parent_room_id", ParentRoomId);
            result.AddVector3(Position, "position");
            result.AddVector3(Rotation, "rotation");
            result.AddField("paint_bucket_retries_left", PaintBucketRetriesLeft);

            return result;
        }
    }
}
