/*
 * Finds the PlayerCamera under the player view on construction and makes its camera the display's
 * main camera. ManualDestroy clears that main camera again.
 */
using CoreScripts.DisplayManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// The player's camera: the main camera while the player view exists.
    /// </summary>
    public class PlayerCameraFxController
    {
        public PlayerCamera PlayerCamera { get; private set; }

        public PlayerCameraFxController(PlayerViewController playerViewController)
        {
            PlayerCamera = playerViewController.gameObject.GetComponentInChildren<PlayerCamera>();
            DisplayManager.Instance.SetMainCamera(PlayerCamera.GetCamera());
        }

        public void ResetCameraRotation()
        {
            // Resets only the camera's rotation relative to its parent.
            PlayerCamera.transform.localRotation = Quaternion.identity;
        }

        public void ManualDestroy()
        {
            DisplayManager.Instance.SetMainCamera(null);
        }
    }
}
