namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// Joins the player view to the controls input.
    /// </summary>
    public class PlayerControlsAdapter
    {
        public PlayerControlsAdapter(PlayerViewController playerViewController)
        {
        }

        public void ConnectToControlsInput()
        {
        }

        public void DisconnectFromControlsInput()
        {
        }
    }
}
