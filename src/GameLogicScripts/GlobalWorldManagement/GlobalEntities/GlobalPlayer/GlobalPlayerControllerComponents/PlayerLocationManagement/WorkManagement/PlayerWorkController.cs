using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement;
using GameLogicScripts.GlobalWorldManagement.LocationManagement;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement
{
    /// <summary>
    /// The player's work: the work places from the "WorkLocations" reference, whether he is at one
    /// now, and going there.
    /// </summary>
    public class PlayerWorkController
    {
        private readonly PlayerCurrentLocationManager _locationManager;
        private readonly List<WorkLocationController> _workLocations = new List<WorkLocationController>();
        private WorkLocationController _currentWorkLocation;

        public PlayerWorkController(PlayerCurrentLocationManager locationManager)
        {
            _locationManager = locationManager;
        }

        public void Initialize(JSONObject json)
        {
            foreach (var location in MyJsonHelper.ConvertToDictStringObject(json["work_locations"]))
            {
                _workLocations.Add(new WorkLocationController(new WorkLocationTemplate(location.Value), this));
            }
        }

        public bool IsOnWorkNow()
        {
            return _locationManager.CurrentLocationType == LocationType.Work;
        }

        public List<WorkLocationController> GetAllWorkLocations()
        {
            return _workLocations;
        }

        /// <summary>
        /// Null until the player goes to work.
        /// </summary>
        public WorkLocationController GetCurrentWorkLocation()
        {
            return _currentWorkLocation;
        }

        /// <summary>
        /// The level the player is in is left first, and saved under its own location; then the
        /// work place becomes his location, with its quest, while its scene loads.
        /// </summary>
        public void GoToWork(WorkLocationController workLocation)
        {
            WorkLocationTemplate template = workLocation.GetTemplate();
            GameLocationManager locationManager = GlobalWorldController.Instance.GameLocationManager;
            GameLocation location = locationManager.GameLocations[template.LocationName];
            MainGameLogicManager.Instance.LoadNewScene(location.SceneName);

            locationManager.CurrentLocation = location;
            _locationManager.CurrentLocationType = LocationType.Work;
            _locationManager.PlayerQuestManager.CurrentQuest = new WorkQuestModels.WorkQuest { QuestTemplate = PlayerQuestManager.QuestTemplates[template.WorkQuest] };
            _currentWorkLocation = workLocation;
        }
    }
}
