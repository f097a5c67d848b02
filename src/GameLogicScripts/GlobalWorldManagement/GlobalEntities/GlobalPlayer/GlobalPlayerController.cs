using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.InventoryManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer
{
    /// <summary>
    /// The player across levels: where it stands, its inventory and inbox, its place and houses.
    /// Its view in a level follows it through "on_manual_update" messages.
    /// </summary>
    public class GlobalPlayerController
    {
        private GlobalWorldController _worldController;

        public Vector3 LocalPosition { get; private set; }
        public Vector3 LocalRotation { get; private set; }

        public ModelViewEventBroadcaster ModelViewEventBroadcaster { get; private set; }
        public InventoryController InventoryController { get; private set; }
        public PlayerInboxController InboxController { get; private set; }
        public PlayerCurrentLocationManager CurrentLocationManager { get; private set; }

        public void Initialize(GlobalWorldController worldController)
        {
            _worldController = worldController;
            ModelViewEventBroadcaster = new ModelViewEventBroadcaster();
            InventoryController = new InventoryController();
            InboxController = new PlayerInboxController(InventoryController);
            CurrentLocationManager = new PlayerCurrentLocationManager();
            CurrentLocationManager.Initialize();
        }

        public GlobalWorldController GetWorldController()
        {
            return _worldController;
        }

        public void UpdateLocalPosition(Vector3 localPosition, Vector3 localRotation)
        {
            LocalPosition = localPosition;
            LocalRotation = localRotation;
        }

        public void ManualUpdate(float deltaTime)
        {
            ModelViewEventBroadcaster.Broadcast("on_manual_update", deltaTime);
        }
    }
}
