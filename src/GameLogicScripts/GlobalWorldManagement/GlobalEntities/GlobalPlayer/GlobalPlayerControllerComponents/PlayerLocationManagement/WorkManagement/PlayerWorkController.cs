namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement
{
    /// <summary>
    /// The player's work: whether he is at a work place now.
    /// </summary>
    public class PlayerWorkController
    {
        private readonly PlayerCurrentLocationManager _locationManager;

        public PlayerWorkController(PlayerCurrentLocationManager locationManager)
        {
            _locationManager = locationManager;
        }

        public bool IsOnWorkNow()
        {
            return _locationManager.CurrentLocationType == LocationType.Work;
        }
    }
}
