/*
 * Saves and loads shared game components, each in its own encrypted save module named
 * "common_component_" followed by the component's name. Components register themselves in a list,
 * and each save pass writes only those marked dirty, either queued in the background or written at
 * once, and then clears their dirty flag. Loading reads the module synchronously. Clearing deletes
 * files by a fixed list of names, whether or not a component is registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoreScripts.DataManagement.SaveLoadManagement.SaveSystem
{
    public class CommonGameComponentSaver
    {
        /// <summary>
        /// These names are used only for deleting files in ClearAllComponentsData, so a component
        /// whose name is missing here keeps its file there.
        /// </summary>
        private static readonly List<string> _commonComponents = new List<string>
        {
            "global_ambience",
            "player",
            "realty_controller",
            "work_controller",
            "quest_manager",
            "skills_manager"
        };


        private List<ISavingCommonGameComponent> _componentsToSave = new List<ISavingCommonGameComponent>();


        public void AddComponentToSaveList(ISavingCommonGameComponent componentToSave)
        {
            // A component added twice is logged and kept once.
            if (!_componentsToSave.Contains(componentToSave))
            {
                _componentsToSave.Add(componentToSave);
            }
            else
            {
                Debug.LogError("Component already exists in list");
            }
        }

        public void RemoveComponentFromSaveList(ISavingCommonGameComponent componentToSave)
        {
            if (_componentsToSave.Contains(componentToSave))
            {
                _componentsToSave.Remove(componentToSave);
            }
            else
            {
                Debug.LogError("Component NOT exists in list. Cant remove it!");
            }
        }

        public void ClearAllComponentsData()
        {
            foreach (var commonComponentName in _commonComponents)
            {
                FileReadWriteSaveHelper.Instance.ClearSaveFile("common_component_" + commonComponentName);
            }
        }
        
        public void ClearComponentData(ISavingCommonGameComponent component)
        {
            FileReadWriteSaveHelper.Instance.ClearSaveFile("common_component_" + component.GetComponentName());
        }

        public void SaveAllComponents(bool sync = false)
        {
            foreach (var component in _componentsToSave)
            {
                if (component != null)
                {
                    // The flag is cleared right after the save is started, so an async save counts
                    // as done before its file is written.
                    if (component.IsDirty())
                    {
                        SaveCommonComponent(component, sync);
                        component.SetDirty(false);
                    }
                }
                else
                {
                    Debug.LogError("componentToSave is NULL");
                }
            }
        }
        
        private void SaveCommonComponent(ISavingCommonGameComponent componentToSave, bool sync)
        {
            string saveFileModuleName = "common_component_" + componentToSave.GetComponentName();
            if (sync)
            {
                // Dropping queued saves and then writing synchronously means no older background
                // save overwrites this data afterwards.
                FileReadWriteSaveHelper.Instance.CancelAsyncWork(saveFileModuleName);
                FileReadWriteSaveHelper.Instance.WriteSync(saveFileModuleName, componentToSave.GetSaveData(), "SAVE_FILE_PASSWORD_PLACEHOLDER");
            }
            else
            {
                FileReadWriteSaveHelper.Instance.StartSaveJob(saveFileModuleName, componentToSave.GetSaveData(), "SAVE_FILE_PASSWORD_PLACEHOLDER");
            }
        }
        
        public void CancelAsyncSave()
        {
            foreach (var component in _componentsToSave)
            {
                // Null entries are skipped here without logging.
                if (component != null)
                {
                    FileReadWriteSaveHelper.Instance.CancelAsyncWork("common_component_" + component.GetComponentName());
                }
            }
        }

        public string GetCommonComponent(ISavingCommonGameComponent savedComponent)
        {
            // Returns an empty string when the component has no save file.
            return FileReadWriteSaveHelper.Instance.ReadSync("common_component_" + savedComponent.GetComponentName(), "SAVE_FILE_PASSWORD_PLACEHOLDER");
        }
    }
}
