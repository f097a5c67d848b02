/*
 * Keeps track of every InteriorPlacer in the scene and saves their contents as one JSON blob
 * through the scene component saver. Initialize must run first: it collects the placers,
 * subscribes to placer update events and registers with the saver. Restoring matches saved entries
 * to placers by unique id and falls back to each placer's own Initialize; saving rebuilds one
 * entry per placer in list order. Placer events mark the manager dirty, and ManualDestroy undoes
 * the subscription, the placers and the registration before destroying the object. Two save model
 * classes map this state to and from JSON.
 */
using System;
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems
{
    public class InteriorPlacerItemsManager : MonoBehaviour, ISavingGameLocationComponent, ISubscriber
    {
        private List<InteriorPlacer> _placers;
        private bool _isDirty;    
        private InteriorPlacerItemsManagerSaveModel _saveModel;
        
        public void Initialize()
        {
            // Placers are gathered only here; placers created later are not tracked.
            _placers = new List<InteriorPlacer>(FindObjectsOfType<InteriorPlacer>());
            
            SubscribeToTopics();
            
            SaveLoadManager.Instance.SceneComponentSaver.AddComponentToSaveList(this);
        }
        
        public void ManualDestroy()
        {
            UnsubscribeFromTopics();

            for (int i = _placers.Count - 1; i >= 0; i--)
            {
                // Each placer is torn down before the manager unregisters and destroys its own
                // GameObject.
                _placers[i].ManualDestory();
            }
            
            SaveLoadManager.Instance.SceneComponentSaver.RemoveComponentFromSaveList(this);
            
            Destroy(gameObject);
        }
        
        public void RestoreFromSaveData()
        {
            string saveData = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
            if (!string.IsNullOrEmpty(saveData))
            {
                _saveModel = new InteriorPlacerItemsManagerSaveModel(new JSONObject(saveData));
                
                // Indexes saved entries by placer id; a duplicate id keeps the later entry, and
                // entries whose id matches no scene placer are ignored.
                Dictionary<string, InteriorPlacerSaveModel> saveModels = new Dictionary<string, InteriorPlacerSaveModel>();
                foreach (var model in _saveModel.SaveModels)
                {
                    saveModels[model.PlacerUniqueId] = model;
                }

                foreach (var placer in _placers)
                {
                    if(saveModels.ContainsKey(placer.UniqueIdComponent.UniqueId))
                        placer.RestoreFromSaveModel(saveModels[placer.UniqueIdComponent.UniqueId]);
                    else
                    {
                        // A placer missing from the save is reset to its default instead of being
                        // left uninitialized.
                        placer.Initialize();
                    }
                }
            }
            else
            {
                //Restore all placers to default
                InitializeDefaults();
            }
        }

        public void InitializeDefaults()
        {
            foreach (var placer in _placers)
            {
                placer.Initialize();
            }
        }

        /// <summary>
        /// Adds to the caller's running totals instead of resetting them, so callers pass starting
        /// values. Free placers and the null item are skipped; e.g. placed items priced 100 and 250
        /// with comfort 0.5 and 1 add 350 to the cost and 1.5 to the comfort.
        /// </summary>
        public void GetItemsComfortCoefficientAndTotalCost(ref float comfortCoefficient, ref int totalCost)
        {
            foreach (var placer in _placers)
            {
                if(placer.IsFree())
                    continue;

                ItemBase item = placer.GetPlacedItem();
                
                if (item == ItemBase.ItemBaseNull)
                    continue;

                totalCost += item.BaseProperties.ShopPrice.Value;
                comfortCoefficient += item.BaseProperties.ComfortCoefficient;
            }
        }
        
        /// <summary>
        /// Counts placers in the given room whose placed item equals itemToFind; placers without a
        /// parent room never count.
        /// </summary>
        public int GetPlacedItemCountInRoom(ItemBase itemToFind, string roomId)
        {
            int count = 0;
            
            foreach (var placer in _placers)
            {
                if(placer.ParentRoom != null && placer.ParentRoom.UniqueId == roomId && placer.GetPlacedItem().Equals(itemToFind))
                    count++;
            }

            return count;
        }

        private InteriorPlacerItemsManagerSaveModel GetSaveModel()
        {
            // One model is reused across saves; after a restore it is the restored instance.
            if (_saveModel == null)
            {
                _saveModel = new InteriorPlacerItemsManagerSaveModel();
            }

            // Cleared and refilled on every save so the blob mirrors the current placers, one
            // entry each.
            _saveModel.SaveModels.Clear();
            
            for (int i = 0, length =_placers.Count; i < length; i++)
            {
                _saveModel.SaveModels.Add(_placers[i].GetSaveModel());
            }

            return _saveModel;
        }

        #region ISavingGameLocationComponent

        public string GetComponentName()
        {
            // Key under which the saver stores this component's data and returns it on restore.
            return "interior_placer_items_manager";
        }

        public string GetSaveData()
        {
            return GetSaveModel().GetSerializedJson().ToString();
        }

        /// <summary>
        /// Set to true by placer events; nothing in this class sets it back to false.
        /// </summary>
        public bool IsDirty()
        {
            return _isDirty;
        }

        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }

        #endregion

        #region ISubscriber

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            // Only placement, removal and room initialization mark the data as changed; other
            // messages on the topic are ignored.
            if (baseMessage.MessageType == Topic.InteriorPlacerUpdateEvents)
            {
                switch (baseMessage.MessageName)
                {
                    case "placed_object":
                    case "removed_object":
                    case "room_initialized":
                    {
                        SetDirty(true);
                        break;
                    }  
                }
            }
        }

        private void SubscribeToTopics()
        {
            EventBus.Instance.Subscribe(Topic.InteriorPlacerUpdateEvents, this);
        }

        private void UnsubscribeFromTopics()
        {
            EventBus.Instance.Unsubscribe(Topic.InteriorPlacerUpdateEvents, this);
        }
        #endregion
    }

    /// <summary>
    /// Top-level save blob: a list of per-placer entries under a single JSON field.
    /// </summary>
    public class InteriorPlacerItemsManagerSaveModel
    {
        public readonly BetterList<InteriorPlacerSaveModel> SaveModels = new BetterList<InteriorPlacerSaveModel>();

        public InteriorPlacerItemsManagerSaveModel(JSONObject saveData = null)
        {
            // Null input, or JSON without the field, leaves the list empty.
            SaveModels.Clear();
            
            if (saveData != null)
            {
                if (saveData.HasField("interior_placer_item_save_models"))
                {
                    List<JSONObject> itemsJson = saveData["interior_placer_item_save_models"].list;
                    foreach (var jsonObject in itemsJson)
                    {
                        SaveModels.Add(new InteriorPlacerSaveModel(jsonObject));
                    }
                }
            }
        }
        
        public JSONObject GetSerializedJson()
        {
            JSONObject saveData = new JSONObject();

            int length = SaveModels.size;
            // The field is left out when there are no entries, and the constructor reads that back
            // as an empty list.
            if (length > 0)
            {
                var modelsArray = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < length; i++)
                {
                    modelsArray.Add(SaveModels[i].GetSerializedJson());
                }
                saveData.AddField("interior_placer_item_save_models", modelsArray);
            }
            
            return saveData;
        }
    }
    
    /// <summary>
    /// One placer's saved state: its unique id, the placed item's name and a work flag, under
    /// snake_case JSON keys.
    /// </summary>
    public class InteriorPlacerSaveModel
    {
        public string PlacerUniqueId;
        public string PlacedItemName;
        public bool PlacedItemForWork;

        /// <summary>
        /// With null input all fields keep their defaults: null strings and false.
        /// </summary>
        public InteriorPlacerSaveModel(JSONObject saveData = null)
        {
            if (saveData != null)
            {
                PlacerUniqueId = MyJsonHelper.GetStringField(saveData, "placer_unique_id");
                PlacedItemName = MyJsonHelper.GetStringField(saveData, "placed_item_name");
                PlacedItemForWork = MyJsonHelper.GetBoolField(saveData, "placed_item_for_work");
            }
        }

        public JSONObject GetSerializedJson()
        {
            JSONObject saveData = new JSONObject();

            saveData.AddField("placer_unique_id", PlacerUniqueId);
            saveData.AddField("placed_item_name", PlacedItemName);
            saveData.AddField("placed_item_for_work", PlacedItemForWork);

            return saveData;
        }
    }
}
