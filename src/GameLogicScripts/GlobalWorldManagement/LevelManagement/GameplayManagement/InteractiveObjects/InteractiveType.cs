namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects
{
    /// <summary>
    /// The bare-hand interaction bit, the same value as ItemBase.Type's classic.
    /// </summary>
    public enum InteractiveType
    {
        Classic = 2
    }
}
