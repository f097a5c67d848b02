namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// Joins the player view to the controls input.
    /// </summary>
    public class PlayerControlsAdapter
    {
        private readonly PlayerViewController _playerViewController;

        public PlayerControlsAdapter(PlayerViewController playerViewController)
        {
            _playerViewController = playerViewController;
        }

        public void ConnectToControlsInput()
        {
        }

        public void DisconnectFromControlsInput()
        {
        }
    }
}
