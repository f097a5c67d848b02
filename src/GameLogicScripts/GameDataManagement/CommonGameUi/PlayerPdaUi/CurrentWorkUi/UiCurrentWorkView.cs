using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi.CurrentWorkUi
{
    /// <summary>
    /// The work tab while the player is at work: the work place he is at and its reward.
    /// </summary>
    public class UiCurrentWorkView : UiBaseWidgetView
    {
        [SerializeField]
        private UILabel _locationNameLabel;

        [SerializeField]
        private UILabel _workDescriptionLabel;

        [SerializeField]
        private UILabel _maxRewardLabel;

        private WorkLocationController _workLocation;

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// There is no hide animation, so the view hides at once either way.
        /// </summary>
        public void Disable(bool animated)
        {
            gameObject.SetActive(false);
        }

        public bool IsEnabled()
        {
            return gameObject.activeSelf;
        }

        public void SetWorkLocation(WorkLocationController workLocation)
        {
            _workLocation = workLocation;
            UpdateView();
        }

        public void UpdateView()
        {
            _locationNameLabel.text = Localization.Get(_workLocation.GetTemplate().LocalizedName);
            _workDescriptionLabel.text = Localization.Get(_workLocation.GetTemplate().LocalizedDescription);
            _maxRewardLabel.text = "+" + PlayerQuestManager.QuestTemplates[_workLocation.GetTemplate().WorkQuest].FullRewardPrice + "$";
        }
    }
}
