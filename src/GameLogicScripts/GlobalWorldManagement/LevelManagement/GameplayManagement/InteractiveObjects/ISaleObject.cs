namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects
{
    /// <summary>
    /// A placed thing the sale terminal can sell: Price is what selling pays, Sell removes it.
    /// </summary>
    public interface ISaleObject
    {
        int Price { get; }

        bool Sell();
    }
}
