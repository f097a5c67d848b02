/*
 * Saves and loads components that belong to a game location. Each module is named after the
 * player's current location, an underscore and the component's name, so a location named "home"
 * and the component "grass_manager" give the module "home_grass_manager". Saving, cancelling and
 * loading use the location current at the moment of the call, so the same component writes to a
 * different file after the player moves. Only dirty components are saved. Clearing can target
 * every known location, one location, or one component across locations.
 */
using System.Collections.Generic;
using GameLogicScripts.GlobalWorldManagement;
using UnityEngine;

namespace CoreScripts.DataManagement.SaveLoadManagement.SaveSystem
{
    public class GameLocationComponentSaver
    {
        /// <summary>
        /// These fixed names are used only for deleting files, so a registered component not named
        /// here is not removed by the two location-wide clear methods.
        /// </summary>
        private static readonly List<string> _sceneComponents = new List<string>
        {
            "house_manager",
            "furniture_items_manager",
            "wall_furniture_items_manager",
            "ceiling_items_manager",
            "interior_placer_items_manager",
            "surface_placing_items_manager",
            "grass_manager",
            "outside_space_manager"
        };

        private List<ISavingGameLocationComponent> _componentsToSave = new List<ISavingGameLocationComponent>();
        
        public void AddComponentToSaveList(ISavingGameLocationComponent componentToSave)
        {
            if (!_componentsToSave.Contains(componentToSave))
            {
                _componentsToSave.Add(componentToSave);
            }
            else
            {
                Debug.LogError("Scene Component already exists in list");
            }
        }

        public void RemoveComponentFromSaveList(ISavingGameLocationComponent componentToSave)
        {
            if (_componentsToSave.Contains(componentToSave))
            {
                _componentsToSave.Remove(componentToSave);
            }
            else
            {
                Debug.LogError("Scene Component NOT exists in list. Cant remove it!");
            }
        }
        
        public void SaveAllComponents(bool sync = false)
        {
            foreach (var component in _componentsToSave)
            {
                if (component != null)
                {
                    // The dirty flag is cleared once the save is started, whether it is written
                    // now or queued.
                    if (component.IsDirty())
                    {
                        SaveGameLocationComponent(component, sync);
                        component.SetDirty(false);
                    }
                }
                else
                {
                    Debug.LogError("componentToSave is NULL");
                }
            }
        }

        public void CancelAsyncSave()
        {
            foreach (var component in _componentsToSave)
            {
                if (component != null)
                {
                    // Cancels only the modules of the current location, so saves queued for
                    // another location keep running.
                    FileReadWriteSaveHelper.Instance.CancelAsyncWork(GlobalWorldController.Instance.GetCurrentPlayerLocation().Name + "_" + component.GetComponentName());
                }
            }
        }

        public void ClearAllComponentsData()
        {
            // Deletes one file for every pair of known location and listed name. For example, 3
            // locations and 8 names give 24 deletion attempts, and missing files are skipped.
            foreach (var locationName in GlobalWorldController.Instance.GameLocationManager.GameLocations.Keys)
            {
                foreach (var sceneComponentName in _sceneComponents)
                {
                    FileReadWriteSaveHelper.Instance.ClearSaveFile(locationName + "_" + sceneComponentName);
                }
            }
        }
        
        public void ClearAllComponentsDataInLocation(string locationName)
        {
            foreach (var sceneComponentName in _sceneComponents)
            {
                FileReadWriteSaveHelper.Instance.ClearSaveFile(locationName + "_" + sceneComponentName);
            }
        }

        /// <summary>
        /// Clears this component's file in every known location, not only the current one.
        /// </summary>
        public void ClearComponentData(ISavingGameLocationComponent componentToClear)
        {
            foreach (var locationName in GlobalWorldController.Instance.GameLocationManager.GameLocations.Keys)
            {
                FileReadWriteSaveHelper.Instance.ClearSaveFile(locationName + "_" + componentToClear.GetComponentName());
            }
        }
        
        private void SaveGameLocationComponent(ISavingGameLocationComponent componentToSave, bool sync)
        {
            string saveFileModuleName = GlobalWorldController.Instance.GetCurrentPlayerLocation().Name + "_" + componentToSave.GetComponentName();
            if (sync)
            {
                // Cancelling first and then writing synchronously keeps any earlier queued or
                // running background save for this module from being written afterwards.
                FileReadWriteSaveHelper.Instance.CancelAsyncWork(saveFileModuleName);
                FileReadWriteSaveHelper.Instance.WriteSync(saveFileModuleName, componentToSave.GetSaveData(), "SAVE_FILE_PASSWORD_PLACEHOLDER");
            }
            else
            {
                FileReadWriteSaveHelper.Instance.StartSaveJob(saveFileModuleName, componentToSave.GetSaveData(), "SAVE_FILE_PASSWORD_PLACEHOLDER");
            }
        }

        public string GetGameLocationComponent(ISavingGameLocationComponent savedComponent)
        {
            return FileReadWriteSaveHelper.Instance.ReadSync(GlobalWorldController.Instance.GetCurrentPlayerLocation().Name + "_" + savedComponent.GetComponentName(), "SAVE_FILE_PASSWORD_PLACEHOLDER");
        }
    }
}
