/*
 * Holds the garbage and backyard item save models for the yard and converts them to and from JSON.
 * The constructor parses each array only when its field exists, leaving the lists empty for null
 * json or a missing field. GetSerializedJson writes each array only when its list has entries, so
 * an empty yard serializes to an object with neither field and reads back as two empty lists.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace
    {
    public class OutsideSpaceSaveModel
        {
        public BetterList<GarbageSaveModel> GarbageSaveModels;
        public BetterList<BackyardItemPlacedSaveModel> BackyardItemSaveModels;

        /// <summary>
        /// Both lists are created before the null check, so a model built without json is ready for
        /// GetSaveData to fill.
        /// </summary>
        public OutsideSpaceSaveModel(JSONObject json = null)
            {
            GarbageSaveModels = new BetterList<GarbageSaveModel>();
            BackyardItemSaveModels = new BetterList<BackyardItemPlacedSaveModel>();
            
            if (json == null) return;
            
            if (json.HasField("outside_garbage_save_models"))
                {
                // Each array element becomes its own GarbageSaveModel, kept in array order.
                var listJson = MyJsonHelper.GetListJsonObjects(json, "outside_garbage_save_models");
                for (int i = 0; i < listJson.Count; i++)
                    {
                    GarbageSaveModels.Add(new GarbageSaveModel(listJson[i]));
                    }
                }
            
            if (json.HasField("backyard_item_save_models"))
                {
                var listJson = MyJsonHelper.GetListJsonObjects(json, "backyard_item_save_models");
                for (int i = 0; i < listJson.Count; i++)
                    {
                    BackyardItemSaveModels.Add(new BackyardItemPlacedSaveModel(listJson[i]));
                    }
                }
            }

        public JSONObject GetSerializedJson()
            {
            JSONObject json = new JSONObject();
            
            int garbageSaveModelsCount = GarbageSaveModels.size;
            if (garbageSaveModelsCount > 0)
                {
                JSONObject arrJson = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < garbageSaveModelsCount; i++)
                    {
                    arrJson.Add(GarbageSaveModels[i].GetSerializedJson());
                    }
                // These field names must match the ones the constructor checks, or saved data
                // reads back as empty lists.
                json.AddField("outside_garbage_save_models", arrJson);
                }
            
            int backyardItemSaveModelsCount = BackyardItemSaveModels.size;
            if (backyardItemSaveModelsCount > 0)
                {
                JSONObject arrJson = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < backyardItemSaveModelsCount; i++)
                    {
                    arrJson.Add(BackyardItemSaveModels[i].GetSerializedJson());
                    }
                json.AddField("backyard_item_save_models", arrJson);
                }

            return json;
            }
        }
    }
