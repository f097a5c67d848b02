using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace
{
    /// <summary>
    /// The level's yard: its lawn and its outside space are scene content, and either may be
    /// missing from a level. The lawn initializes first, since the outside space refreshes it, and
    /// restores last, so that its full tile check sees the restored garbage blocking it.
    /// </summary>
    public class EnvironmentManager
    {
        public GrassManager GrassManager { get; private set; }
        public OutsideSpaceManager OutsideSpaceManager { get; private set; }

        public void Initialize()
        {
            GrassManager = Object.FindObjectOfType<GrassManager>();
            OutsideSpaceManager = Object.FindObjectOfType<OutsideSpaceManager>();
            if (GrassManager != null)
            {
                GrassManager.Initialize();
            }
            if (OutsideSpaceManager != null)
            {
                OutsideSpaceManager.Initialize();
            }
        }

        public void RestoreFromSaveData()
        {
            if (OutsideSpaceManager != null)
            {
                OutsideSpaceManager.RestoreFromSaveData();
            }
            if (GrassManager != null)
            {
                GrassManager.RestoreFromSaveData();
            }
        }

        public void ManualUpdate(float deltaTime)
        {
            if (GrassManager != null)
            {
                GrassManager.ManualUpdate(deltaTime);
            }
        }

        public void ManualDestroy()
        {
            if (OutsideSpaceManager != null)
            {
                OutsideSpaceManager.ManualDestroy();
            }
            if (GrassManager != null)
            {
                GrassManager.ManualDestroy();
            }
        }
    }
}
