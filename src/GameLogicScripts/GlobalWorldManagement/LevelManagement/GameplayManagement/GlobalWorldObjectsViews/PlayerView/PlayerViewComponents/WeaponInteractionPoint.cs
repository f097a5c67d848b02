/*
 * Component holding two inspector-assigned particle systems, one for blood effects and one for
 * sawdust effects.
 */
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
	public class WeaponInteractionPoint : MonoBehaviour
	{
		public ParticleSystem BloodFxParticleGen;
		
		public ParticleSystem SawdustFxParticleGen;
		
		public void Emit(string emitType)
		{
			
		}
	}
}
