/*
 * Turns the player's control actions into PlayerEvents messages on the event bus. Connecting
 * creates the respawn controller, and its presence serves as the connected flag: Publish sends
 * nothing while it is null. Disconnecting unsubscribes it from PlayerEvents and drops it, which
 * silences every control.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// Joins the player view to the controls input: while connected, the HUD's use, rotate and
    /// respawn controls become PlayerEvents messages, and the respawn handler listens to them.
    /// </summary>
    public class PlayerControlsAdapter
    {
        private readonly PlayerViewController _playerViewController;

        private PlayerRespawnController _respawnController;

        public PlayerControlsAdapter(PlayerViewController playerViewController)
        {
            _playerViewController = playerViewController;
        }

        public void ConnectToControlsInput()
        {
            _respawnController = new PlayerRespawnController(_playerViewController);
        }

        public void DisconnectFromControlsInput()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, _respawnController);
            _respawnController = null;
        }

        public void StartUse()
        {
            Publish("StartUse");
        }

        public void StopUse()
        {
            Publish("StopUse");
        }

        public void RotateTemplate(bool clockwise)
        {
            // The direction travels as the message's data, a boxed bool; RotateTemplateByAngle
            // sends a float the same way.
            Publish("RotateTemplate", clockwise);
        }

        public void RotateTemplateByAngle(float angle)
        {
            Publish("RotateTemplateByAngle", angle);
        }

        public void Respawn()
        {
            Publish("Respawn");
        }

        /// <summary>
        /// Controls do nothing while disconnected.
        /// </summary>
        private void Publish(string messageName, object data = null)
        {
            if (_respawnController != null)
            {
                // PlayerEvents is given twice: once as the bus topic and once as the message's own
                // topic.
                EventBus.Instance.Publish(Topic.PlayerEvents, new BaseEventBusMessage(Topic.PlayerEvents, messageName, data));
            }
        }
    }
}
