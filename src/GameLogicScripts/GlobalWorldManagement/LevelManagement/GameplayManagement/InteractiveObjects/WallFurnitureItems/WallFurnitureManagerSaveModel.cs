/*
 * JSON save models for placed wall furniture: one list wrapper and one record per item. The
 * wrapper stores its records under "wall_furniture_item_save_models". It omits the key when the
 * list is empty and reads a missing key back as an empty list. Each record stores the item by its
 * first name and resolves it through ItemBasePool on load, alongside the free flag, parent room id
 * and pose.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems
{
    public class WallFurnitureManagerSaveModel
    {
        /// <summary>
        /// Readonly reference; WallFurnitureItemsManager clears and refills its contents rather
        /// than replacing it.
        /// </summary>
        public readonly BetterList<WallFurniturePlacedSaveModel> SaveModels =
            new BetterList<WallFurniturePlacedSaveModel>();

        public WallFurnitureManagerSaveModel(JSONObject saveData = null)
        {
            SaveModels.Clear();
            if (saveData != null && saveData.HasField("wall_furniture_item_save_models"))
            {
                var json = saveData["wall_furniture_item_save_models"].list;
                foreach (var item in json)
                {
                    SaveModels.Add(new WallFurniturePlacedSaveModel(item));
                }
            }
        }

        public JSONObject GetSerializedJson()
        {
            JSONObject json = new JSONObject();

            int count = SaveModels.size;
            // An empty list produces an object with no field, which the constructor reads back as
            // empty.
            if (count > 0)
            {
                JSONObject jsonArray = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < count; i++)
                {
                    jsonArray.Add(SaveModels[i].GetSerializedJson());
                }

                json.AddField("wall_furniture_item_save_models", jsonArray);
            }

            return json;
        }
    }

    /// <summary>
    /// One placed item's persisted state; a null argument leaves every field at its default for
    /// filling in before saving.
    /// </summary>
    public class WallFurniturePlacedSaveModel
    {
        public ItemBase Item;
        public bool IsFree;
        public string ParentRoomId;
        public Vector3 Position;
        public Vector3 Rotation;

        public WallFurniturePlacedSaveModel(JSONObject saveData = null)
        {
            if (saveData != null)
            {
                // The item is looked up by the name that GetSerializedJson writes from Names[0].
                Item = ItemBasePool.Instance.GetItem(MyJsonHelper.GetStringField(saveData, "item_name"));
                IsFree = MyJsonHelper.GetBoolField(saveData, "is_free");
                ParentRoomId = MyJsonHelper.GetStringField(saveData, "parent_room_id");
                Position = MyJsonHelper.GetVector3Field(saveData, "position");
                Rotation = MyJsonHelper.GetVector3Field(saveData, "rotation");
            }
        }

        public JSONObject GetSerializedJson()
        {
            JSONObject json = new JSONObject();

            json.AddField("item_name", Item.Names[0]);
            json.AddField("is_free", IsFree);
            // May be empty; RestoreFromSaveData treats an empty id as no parent room.
            json.AddField("parent_room_id", ParentRoomId);
            MyJsonHelper.AddVector3(json, Position, "position");
            MyJsonHelper.AddVector3(json, Rotation, "rotation");

            return json;
        }
    }
}
