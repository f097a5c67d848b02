/*
 * Attaches a PlayerPart value, set in the inspector, to a game object.
 */
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
	public class PlayerPartMarker : MonoBehaviour
	{
		public PlayerPart PlayerPart;
	}
}
