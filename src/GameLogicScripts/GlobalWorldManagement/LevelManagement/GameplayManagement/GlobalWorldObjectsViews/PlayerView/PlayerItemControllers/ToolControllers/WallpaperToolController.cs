/*
 * Gives wallpaper work the StickWallpaper interaction bit; targeting and payment come from
 * SurfaceItemToolController.
 */
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    /// <summary>
    /// Sticks the selected wallpaper on a surface.
    /// </summary>
    public class WallpaperToolController : SurfaceItemToolController
    {
        protected override int InteractionType
        {
            get { return InteractionTypes.StickWallpaper; }
        }
    }
}
