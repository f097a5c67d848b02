namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects
{
    /// <summary>
    /// A placed item's interaction bit: Passive (the classic bit, taken with bare hands) while it
    /// stands, Active while it is being moved.
    /// </summary>
    public enum InteractiveModels
    {
        Active = 1,
        Passive = 2
    }
}
