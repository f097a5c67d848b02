/*
 * Builds the player's location state from three references: owned houses, work quests and work
 * places. The player starts at home. The work controller is given this manager, and when the
 * player goes to work it sets the location type and the current quest through it.
 */
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement
{
    /// <summary>
    /// Where the player is (at home to start with), the houses he owns, his work and its quest.
    /// </summary>
    public class PlayerCurrentLocationManager
    {
        public LocationType CurrentLocationType { get; set; }
        public PlayerRealtyController PlayerRealtyController { get; private set; }
        public PlayerQuestManager PlayerQuestManager { get; private set; }
        public PlayerWorkController PlayerWorkController { get; private set; }

        public void Initialize()
        {
            // Stays Home until GoToWork switches it to Work.
            CurrentLocationType = LocationType.Home;
            PlayerRealtyController = new PlayerRealtyController();
            // Each reference is parsed fresh from its JSON text on every Initialize.
            PlayerRealtyController.Initialize(new JSONObject(ReferencesManager.Instance.GetReference(ReferencesNames.RealtyHouses)));
            PlayerQuestManager = new PlayerQuestManager();
            // QuestTemplates is static, so this call replaces the quest table shared by every
            // instance.
            PlayerQuestManager.Initialize(new JSONObject(ReferencesManager.Instance.GetReference(ReferencesNames.WorkQuests)));
            PlayerWorkController = new PlayerWorkController(this);
            PlayerWorkController.Initialize(new JSONObject(ReferencesManager.Instance.GetReference(ReferencesNames.WorkLocations)));
        }
    }
}
