/*
 * Chooses the surface that wallpaper and tile tools work on. FindTarget accepts an
 * InteractiveSurface only if it takes this tool's bit, its holes are puttied, the item suits its
 * building part and the surface does not already show that item; otherwise it returns null with
 * the reason as the hint. AimedToolController then drives the work and pays Price at full
 * progress.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    /// <summary>
    /// Puts the selected surface item (wallpaper, tiles) on a wall or floor it is made for, once
    /// the holes there are puttied; each finished surface costs the item's shop price.
    /// </summary>
    public abstract class SurfaceItemToolController : AimedToolController
    {
        /// <summary>
        /// When the shop price is 0, AimedToolController finishes the surface without calling
        /// PayPrice.
        /// </summary>
        protected override int Price
        {
            get { return SelectedItem.BaseProperties.ShopPrice.Value; }
        }

        protected override IBaseWorldInteractiveObject FindTarget(GameObject aimed, out string hint)
        {
            var surface = aimed.GetComponent<InteractiveSurface>();
            if (surface == null)
            {
                hint = null;
                return null;
            }

            if (!BitmaskHelper.IsSet(surface.InteractiveType, InteractionType))
            {
                hint = GetHintMessageWhenCantInteract(surface.InteractiveType);
                return null;
            }

            // Set before the hole and part checks, and left set even when one of them rejects the
            // surface.
            surface.CurrentInteractionType = InteractionType;
            if (surface.CurrentSurfaceState == SurfaceState.WithHoles && !surface.CheckHolesIsPuttied())
            {
                hint = "ui-hint_need_plow_holes";
                return null;
            }

            // Rejects parts the item is not made for, and a surface already showing the same item,
            // compared by first name.
            if (!SelectedItem.SurfaceProperties.BuildingParts.Contains(surface.BuildingPart) ||
                SelectedItem.Names[0] == surface.AppliedItem.Names[0])
            {
                hint = "ui-hint_cant_apply_here";
                return null;
            }

            hint = surface.GetHint(InteractionType);
            return surface;
        }
    }
}
