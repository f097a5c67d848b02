namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    /// <summary>
    /// The part of a room a surface belongs to.
    /// </summary>
    public enum BuildingPart
    {
        Wall,
        Floor,
        Ceiling
    }
}
