/*
 * Scene-side view of the player, driven by a GlobalPlayerController model. Initialize copies the
 * model's position and rotation and subscribes to its model-view broadcaster. It then builds the
 * movement, camera, interaction, equipment, controls and room sub-controllers, places the player
 * at the respawn point and sets Initialized. After that the model drives the view through
 * messages. "on_manual_update" carries a float delta time that passes to movement and equipment,
 * then writes the transform back to the model, then updates the room controller.
 * "on_manual_destroy" tears the sub-controllers down and destroys the game object.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement;

using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView
{
	public class PlayerViewController : MonoBehaviour, IModelViewSubscriber
	{
		public GlobalPlayerController GlobalPlayer { get; private set; }

		public Transform CachedTransform { get; private set; }

		public bool Initialized { get; private set; }

		public PlayerViewComponents.PlayerCameraFxController PlayerCameraFxController { get; private set; }

		public PlayerViewComponents.PlayerControlsAdapter PlayerControls { get; private set; }

		public PlayerViewComponents.PlayerMovementController PlayerMovementController { get; private set; }

		public PlayerViewComponents.PlayerWorldInteractionController WorldInteractionController { get; protected set; }
		
		public PlayerViewComponents.PlayerEquipmentViewController PlayerEquipmentViewController { get; private set; }
		
		public PlayerRoomController PlayerRoomController { get; private set; }


		/// <summary>
		/// The order matters. CachedTransform must be set before LinkToGlobalPlayer uses it. The
		/// camera controller must exist before the world interaction controller, whose constructor
		/// reads it. PlaceOnDefaultPosition needs GlobalPlayer already linked.
		/// </summary>
		public void Initialize(GlobalPlayerController globalPlayer)
		{
			CachedTransform = transform;
			LinkToGlobalPlayer(globalPlayer);

			// Expects the movement component on this same game object; without it the Initialize
			// call on the next line throws.
			PlayerMovementController = gameObject.GetComponent<PlayerViewComponents.PlayerMovementController>();
			PlayerMovementController.Initialize();
			
			PlayerCameraFxController = new PlayerViewComponents.PlayerCameraFxController(this);
			WorldInteractionController = new PlayerViewComponents.PlayerWorldInteractionController(this);

			// GetComponentInChildren also searches this game object itself before its children.
			PlayerEquipmentViewController = gameObject.GetComponentInChildren<PlayerViewComponents.PlayerEquipmentViewController>();
			PlayerEquipmentViewController.Initialize();

			PlayerControls = new PlayerViewComponents.PlayerControlsAdapter(this);
			PlayerControls.ConnectToControlsInput();

			PlayerRoomController = new PlayerRoomController();
			PlayerRoomController.Initialize(this);
			
			// Replaces the position copied from the model with the respawn point but keeps the
			// copied rotation.
			PlaceOnDefaultPosition();

			// Set last, so ManualUpdate ignores update messages until setup has finished.
			Initialized = true;
		}

		private void LinkToGlobalPlayer(GlobalPlayerController globalPlayer)
		{
			GlobalPlayer = globalPlayer;

			CachedTransform.localPosition = GlobalPlayer.LocalPosition;
			CachedTransform.localEulerAngles = GlobalPlayer.LocalRotation;

			// From here on the model's messages reach OnNewMessage.
			GlobalPlayer.ModelViewEventBroadcaster.Subscribe(this);
		}

		public void OnNewMessage(IModelViewEventBroadcaster model, string type, object body = null)
		{
			if (type == "on_manual_update")
			{
				// The body is unboxed as a float, so this message must carry a boxed float.
				float dt = (float) body;
				ManualUpdate(dt);
			}
			else if (type == "on_manual_destroy")
			{
				ManualDestroy();
			}
		}

		public void OnRespawn()
		{
			// Camera rotation is reset and movement unlocked before the move, so the player starts
			// the respawn free to act.
			PlayerCameraFxController.ResetCameraRotation();
			LockMovement(false);
			PlaceOnDefaultPosition();
		}

		protected void ManualUpdate(float deltaTime)
		{
			if (!Initialized)
			{
				return;
			}
			
			PlayerMovementController.ManualUpdate(deltaTime);
			PlayerEquipmentViewController.ManualUpdate(deltaTime);
			
			// Runs after movement and equipment, so the model receives this frame's world position
			// and local Euler angles.
			GlobalPlayer.UpdateLocalPosition(CachedTransform.position, CachedTransform.localEulerAngles);
			PlayerRoomController.ManualUpdate(deltaTime);
		}

		public void LockMovement(bool enableLock)
		{
			// Passing false always sets None, which clears any lock state, not just the movement
			// lock.
			PlayerMovementController.LockState = enableLock ? PlayerViewComponents.PlayerLockState.MovementLock : PlayerViewComponents.PlayerLockState.None;
		}

		public void PlaceOnDefaultPosition()
		{
			// Only the world position changes; rotation is left as it was.
			CachedTransform.position = GlobalPlayer.GetWorldController().GameLocationManager.CurrentLocation.RespawnPosition;
		}
		
		public void ManualDestroy()
		{
			// Unsubscribes first, so no further update messages reach sub-controllers that are
			// being torn down.
			GlobalPlayer.ModelViewEventBroadcaster.Unsubscribe(this);
			PlayerEquipmentViewController.ManualDestroy();
			WorldInteractionController.ManualDestroy();
			PlayerCameraFxController.ManualDestroy();

			PlayerControls.DisconnectFromControlsInput();

			// Unity destroys the object at the end of the current frame, not immediately.
			Destroy(gameObject);
		}
	}
}
