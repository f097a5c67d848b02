/*
 * What a surface placing update reports: placed, moved, updated, removed.
 */
namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    public enum SurfacePlacingeUpdateType
    {
        Placed,
        Moved,
        Updated,
        Removed
    }
}
