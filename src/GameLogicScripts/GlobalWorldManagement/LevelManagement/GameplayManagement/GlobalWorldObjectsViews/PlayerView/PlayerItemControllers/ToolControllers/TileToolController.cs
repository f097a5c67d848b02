using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    /// <summary>
    /// Lays the selected tiles on a surface; TilePuttyTransform is the putty the hands' animation
    /// spreads.
    /// </summary>
    public class TileToolController : SurfaceItemToolController
    {
        public Transform TilePuttyTransform;

        protected override int InteractionType
        {
            get { return InteractionTypes.Tiles; }
        }
    }
}
