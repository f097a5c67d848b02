/*
 * Holds the saved list of surface-placed items and converts it to and from a JSONObject under one
 * array key, delegating each entry to SurfacePlacingItemPlacedSaveModel. With a null object or no
 * such key, the list stays empty.
 */
using System;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems
{
    public class SurfacePlacingItemsManagerSaveModel
    {
        public readonly BetterList<SurfacePlacingItemPlacedSaveModel> SaveModels = new BetterList<SurfacePlacingItemPlacedSaveModel>();

        public SurfacePlacingItemsManagerSaveModel(JSONObject saveData = null)
        {
            SaveModels.Clear();
            
            if (saveData != null && saveData.HasField("surface_placing_item_save_models"))
            {
                var jsonArray = saveData["surface_placing_item_save_models"];
                foreach (JSONObject jsonObject in jsonArray.list)
                {
                    SaveModels.Add(new SurfacePlacingItemPlacedSaveModel(jsonObject));
                }
            }
        }

        public JSONObject GetSerializedJson()
        {
            JSONObject result = new JSONObject();

            int count = SaveModels.size;
            // An empty list writes no key at all; on load, the constructor's HasField check then
            // leaves the list empty.
            if (count > 0)
            {
                JSONObject savedFurnitureItemsJson = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < count; i++)
                {
                    savedFurnitureItemsJson.Add(SaveModels[i].GetSerializedJson());
                }
                result.AddField("surface_placing_item_save_models", savedFurnitureItemsJson);
            }

            return result;
        }
    }
}
