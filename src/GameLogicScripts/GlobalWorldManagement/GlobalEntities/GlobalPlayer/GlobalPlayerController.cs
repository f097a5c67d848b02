/*
 * Holds the player's state across levels. Initialize builds the inventory, an inbox that feeds
 * that same inventory, and the location manager. It then restores position and rotation from the
 * saved "player" component, if there is one, and registers for saving. UpdateLocalPosition marks
 * the state dirty only on a real change. The save methods report and reset that flag and produce
 * the JSON. ManualUpdate relays the frame delta to views through the broadcaster.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.InventoryManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer
{
    /// <summary>
    /// The player across levels: where it stands, its inventory and inbox, its place and houses.
    /// Its view in a level follows it through "on_manual_update" messages. Where it stands is
    /// saved as the common component "player".
    /// </summary>
    public class GlobalPlayerController : ISavingCommonGameComponent
    {
        private GlobalWorldController _worldController;
        private bool _isDirty;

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
            // The inbox is given this same inventory controller, so delivered items land in this
            // player's inventory.
            InboxController = new PlayerInboxController(InventoryController);
            CurrentLocationManager = new PlayerCurrentLocationManager();
            CurrentLocationManager.Initialize();

            // An empty string means nothing was saved, and position and rotation then keep their
            // zero vector defaults.
            string savedData = SaveLoadManager.Instance.CommonComponentSaver.GetCommonComponent(this);
            if (savedData != string.Empty)
            {
                var json = new JSONObject(savedData);
                LocalPosition = json.GetVector3Field("local_position");
                LocalRotation = json.GetVector3Field("local_rotation");
            }

            SaveLoadManager.Instance.CommonComponentSaver.AddComponentToSaveList(this);
        }

        public GlobalWorldController GetWorldController()
        {
            return _worldController;
        }

        public void UpdateLocalPosition(Vector3 localPosition, Vector3 localRotation)
        {
            // The |= keeps the flag set until SetDirty clears it. For example, a move followed by
            // an unchanged call still leaves the state dirty.
            _isDirty |= localPosition != LocalPosition || localRotation != LocalRotation;
            LocalPosition = localPosition;
            LocalRotation = localRotation;
        }

        public void ManualUpdate(float deltaTime)
        {
            // The frame's deltaTime travels as the message body to the broadcaster's subscribers.
            ModelViewEventBroadcaster.Broadcast("on_manual_update", deltaTime);
        }

        public string GetComponentName()
        {
            // This is the key under which the common saver stores this component's data and
            // returns it in Initialize.
            return "player";
        }

        public bool IsDirty()
        {
            return _isDirty;
        }

        public void SetDirty(bool dirty)
        {
            _isDirty = dirty;
        }

        public string GetSaveData()
        {
            // These keys match the ones read in Initialize, so saved data loads back into the same
            // fields.
            var json = new JSONObject();
            json.AddVector3(LocalPosition, "local_position");
            json.AddVector3(LocalRotation, "local_rotation");
            return json.ToString();
        }
    }
}
