/*
 * Listens on the player events topic for a "Respawn" message and moves the player view to the
 * current location's respawn position, at most once per 120 seconds. A request that comes sooner
 * does not move the player. Instead it publishes a localized log text with the whole seconds still
 * left to wait. The constructor subscribes to the bus, so creating the object is enough to start
 * listening.
 */
using System;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
	public class PlayerRespawnController : ISubscriber
	{
		/// <summary>
		/// Starts as the default DateTime, so the first request is always far more than 120 seconds
		/// later and succeeds.
		/// </summary>
		private DateTime _lastRespawnTime;
		private PlayerViewController _player;

		public PlayerRespawnController(PlayerViewController playerViewController)
		{
			_player = playerViewController;
			EventBus.Instance.Subscribe(Topic.PlayerEvents, this);
		}

		#region EventSystem Region

		public void ReceiveMessage(BaseEventBusMessage baseMessage)
		{
			// Both the topic and the message name must match, so other player events pass through
			// without effect.
			if (baseMessage.MessageType == Topic.PlayerEvents && baseMessage.MessageName == "Respawn")
			{
				Respawn();
			}
		}

		#endregion

		private void Respawn()
		{
			TimeSpan timePassed = DateTime.Now.Subtract(_lastRespawnTime);
			if (timePassed.TotalSeconds > 120.0)
			{
				_lastRespawnTime = DateTime.Now;
				_player.PlaceOnDefaultPosition();				
			}
			else
			{
				// Rounded up, so 45.3 seconds passed gives 120 - 45.3 = 74.7, shown as 75.
				string messageText = string.Format(Localization.Get("respawn_time_info"), Mathf.CeilToInt((float) (120.0 - timePassed.TotalSeconds)));
				UiEventsBroadcaster.Instance.Publish(UiEventType.ShowLogText, new UiShowLogTextMessage("ShowLogText", messageText));
			}
		}
	}
}
