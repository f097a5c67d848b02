/*
 * Creates and owns the player controller and forwards each frame's update to it. Initialize must
 * run before ManualUpdate, which otherwise hits a null PlayerController.
 */
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities
{
    /// <summary>
    /// The world's entities that outlive levels: the player.
    /// </summary>
    public class EntityManager
    {
        public GlobalPlayerController PlayerController { get; private set; }

        public void Initialize(GlobalWorldController worldController)
        {
            PlayerController = new GlobalPlayerController();
            PlayerController.Initialize(worldController);
        }

        public void ManualUpdate(float deltaTime)
        {
            PlayerController.ManualUpdate(deltaTime);
        }
    }
}
