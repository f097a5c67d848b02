/*
 * Converts the ceiling items manager's list of per-item save models to and from a JSON object that
 * holds one array field. The constructor reads the array entries into SaveModels, and
 * GetSerializedJson writes them back under the same key.
 */
namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems
{
    /// <summary>
    /// Save model for <see cref="CeilingItemsManager"/>
    /// </summary>
    public class CeilingItemsManagerSaveModel
    {
        private const string ItemSaveModelsField = "ceiling_item_save_models";
        
        public readonly BetterList<CeilingItemPlacedSaveModel> SaveModels = new BetterList<CeilingItemPlacedSaveModel>();
        
        /// <summary>
        /// A null object, or one without the array field, yields an empty list, which is how a
        /// fresh manager save starts.
        /// </summary>
        public CeilingItemsManagerSaveModel(JSONObject saveData = null)
        {
            SaveModels.Clear();
            
            if (saveData != null)
            {
                if (saveData.HasField(ItemSaveModelsField))
                {
                    var jItems = saveData[ItemSaveModelsField].list;

                    foreach (var jsonObject in jItems)
                    {
                        SaveModels.Add(new CeilingItemPlacedSaveModel(jsonObject));
                    }
                }
            }
        }
        
        public JSONObject GetSerializedJson()
        {
            var saveData = new JSONObject();
            
            int savedCount = SaveModels.size;
            
            // With no entries the field is left out entirely, and the constructor reads such an
            // object back as an empty list.
            if (savedCount > 0)
            {
                var jItems = new JSONObject(JSONObject.Type.ARRAY);

                for (int i = 0; i < savedCount; i++)
                {
                    jItems.Add(SaveModels[i].GetSerializedJson());
                }
                
                saveData.AddField(ItemSaveModelsField, jItems);
            }

            return saveData;
        }
    }
}
