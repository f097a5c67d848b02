/*
 * Holds the saved state of every placed furniture piece and converts it to and from JSON. A null
 * input or one without "furniture_item_save_models" gives an empty list. Serialising an empty list
 * omits that field, and reading it back yields an empty list again.
 */
using JetBrains.Annotations;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems
{
    public class FurnitureManagerSaveModel
    {
        public readonly BetterList<FurnitureItemPlacedSaveModel> SaveModels = new BetterList<FurnitureItemPlacedSaveModel>();

        public FurnitureManagerSaveModel([CanBeNull] JSONObject saveData = null)
        {
            SaveModels.Clear();
            if (saveData != null && saveData.HasField("furniture_item_save_models"))
            {
                var otherSaveModels = saveData["furniture_item_save_models"].list;
                foreach (var node in otherSaveModels)
                {
                    SaveModels.Add(new FurnitureItemPlacedSaveModel(node));
                }
            }
        }

        public JSONObject GetSerializedJson()
        {
            var saveData = new JSONObject();
            var count = SaveModels.size;

            if (count > 0)
            {
                var otherSaveModels = new JSONObject(JSONObject.Type.ARRAY);
                for (var i = 0; i < count; i++)
                {
                    otherSaveModels.Add(SaveModels[i].GetSerializedJson());
                }

                saveData.AddField("furniture_item_save_models", otherSaveModels);
            }
            
            return saveData;
        }
    }
}
