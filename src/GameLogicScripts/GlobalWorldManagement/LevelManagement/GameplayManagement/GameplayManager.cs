namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement
{
    /// <summary>
    /// Runs the managers of the loaded level: created by LevelManager on each location load,
    /// updated every frame while there, torn down on unload.
    /// </summary>
    public class GameplayManager
    {
        public void Initialize()
        {
        }

        public void ManualUpdate(float deltaTime)
        {
        }

        public void ManualDestroy()
        {
        }
    }
}
