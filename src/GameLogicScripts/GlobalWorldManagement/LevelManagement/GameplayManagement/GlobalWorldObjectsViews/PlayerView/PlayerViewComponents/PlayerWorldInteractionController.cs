/*
 * Turns a quick press and release of "use" into an interaction with whatever is in front of the
 * camera centre. A "StartUse" message records the time. A "StopUse" message within 300 ms casts a
 * 2-unit ray from the viewport centre and calls Use on an ICommonInteractiveObject on the hit
 * object. The camera comes from the PlayerCameraFxController read from the view controller in the
 * constructor, so that controller must exist before this one is built. The constructor subscribes
 * to player events and ManualDestroy unsubscribes.
 */
using System;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CommonInteractiveObjects;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
	public class PlayerWorldInteractionController : ISubscriber
	{
		private readonly PlayerCameraFxController _playerCameraFxController;

		private DateTime _startUseTime;

		/// <summary>
		/// Releases held for this many milliseconds or longer count as a hold and trigger nothing.
		/// </summary>
		private const int _useTresholdInMs = 300;


		public PlayerWorldInteractionController(PlayerViewController playerViewController)
		{
			_playerCameraFxController = playerViewController.PlayerCameraFxController;

			EventBus.Instance.Subscribe(Topic.PlayerEvents, this);
		}


		public bool RaycastInCenterCameraIgnorePlayer(out RaycastHit hitInfo, float dist = 2f, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Camera cam = _playerCameraFxController.PlayerCamera.GetCamera();
			// The cast to UnityEngine.Object uses Unity's overloaded equality, so a destroyed
			// camera also counts as null.
			if ((UnityEngine.Object) cam != (UnityEngine.Object) null)
			{
				// (0.5, 0.5) in viewport space is the exact screen centre.
				Ray ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
				return RaycastIgnorePlayer(ray, out hitInfo, dist, layerMask, triggerInteraction);
			}
			// The out parameter must be assigned, so an empty hit is returned together with false
			// when there is no camera.
			hitInfo = new RaycastHit();
			return false;
		}

		public bool RaycastInCenterCameraIgnorePlayer(out RaycastHit hitInfo, float dist, Vector3 viewportPoint, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Camera cam = _playerCameraFxController.PlayerCamera.GetCamera();
			if ((UnityEngine.Object) cam != (UnityEngine.Object) null)
			{
				Ray ray = cam.ViewportPointToRay(viewportPoint);
				return RaycastIgnorePlayer(ray, out hitInfo, dist, layerMask, triggerInteraction);
			}
			hitInfo = new RaycastHit();
			return false;
		}

		/// <summary>
		/// Passes straight to Physics.Raycast. Which colliders are skipped depends only on
		/// layerMask and triggerInteraction.
		/// </summary>
		public bool RaycastIgnorePlayer(Ray ray, out RaycastHit hitInfo, float dist, int layerMask, QueryTriggerInteraction triggerInteraction)
		{
			return Physics.Raycast(ray, out hitInfo, dist, layerMask, triggerInteraction);
		}

		public void ManualDestroy()
		{
			EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
		}


		#region EventSystem Region

		public void ReceiveMessage(BaseEventBusMessage baseMessage)
		{
			if (baseMessage.MessageName == "StartUse")
			{
				_startUseTime = DateTime.Now;
			}
			else if (baseMessage.MessageName == "StopUse")
			{
				// Example: a release 250 ms after StartUse triggers the raycast, and one 400 ms
				// after does nothing.
				if (DateTime.Now.Subtract(_startUseTime).TotalMilliseconds < _useTresholdInMs)
				{
					RaycastHit hit = new RaycastHit();
					if (RaycastInCenterCameraIgnorePlayer(out hit, 2f, Physics.DefaultRaycastLayers))
					{
						// GetComponent looks only on the collider's own game object, not its
						// parents.
						GameObject objectFromCast = hit.collider.gameObject;
						ICommonInteractiveObject interactiveObject = objectFromCast.GetComponent<ICommonInteractiveObject>();
						if (interactiveObject != null)
						{
							interactiveObject.Use();
						}
					}
				}

				// The timer restarts on every release, so a StopUse with no new StartUse is
				// measured from the previous release.
				_startUseTime = DateTime.Now;
			}
		}

		#endregion
	}
}
