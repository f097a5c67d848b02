/*
 * Lets the vacuum cleaner target any world interactive object whose interactive type has the
 * vacuum cleaner bit. AimedToolController does the aiming, progress and finishing, and with the
 * inherited Price of 0 nothing is paid.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.BitMaskEnums;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    /// <summary>
    /// Sucks up the garbage in view that takes a vacuum cleaner.
    /// </summary>
    public class VacuumCleanerToolController : AimedToolController
    {
        protected override int InteractionType
        {
            get { return (int) InteractiveTools.VacuumCleaner; }
        }

        protected override IBaseWorldInteractiveObject FindTarget(GameObject aimed, out string hint)
        {
            var interactiveObject = aimed.GetComponent<IBaseWorldInteractiveObject>();
            // Objects without the bit return no hint, so the hint is hidden rather than explaining
            // why.
            if (interactiveObject == null || !BitmaskHelper.IsSet(interactiveObject.InteractiveType, InteractionType))
            {
                hint = null;
                return null;
            }

            hint = interactiveObject.GetHint(InteractionType);
            return interactiveObject;
        }
    }
}
