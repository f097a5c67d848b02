namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CommonInteractiveObjects
{
    /// <summary>
    /// Something in the level the player uses with a short press, such as a door or a light.
    /// </summary>
    public interface ICommonInteractiveObject
    {
        void Use();
    }
}
