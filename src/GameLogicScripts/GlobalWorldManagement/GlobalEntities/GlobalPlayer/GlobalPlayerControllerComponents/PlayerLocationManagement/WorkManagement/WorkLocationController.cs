/*
 * Wraps one work place template and checks the player's hard currency balance against its
 * requirement. It sends the player there through the owning work controller.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement
{
    /// <summary>
    /// One work place the player can go to while he has the money it asks for.
    /// </summary>
    public class WorkLocationController
    {
        private readonly WorkLocationTemplate _template;
        private readonly PlayerWorkController _workController;

        public WorkLocationController(WorkLocationTemplate template, PlayerWorkController workController)
        {
            _template = template;
            _workController = workController;
        }

        public WorkLocationTemplate GetTemplate()
        {
            return _template;
        }

        public int GetMoneyRequirement()
        {
            return _template.MoneyRequirement;
        }

        public bool IsEnoughMoneyToEnter()
        {
            // The requirement is an inclusive minimum: with 100 required, a balance of exactly 100
            // is enough.
            return HardCurrency.Instance.Amount >= _template.MoneyRequirement;
        }

        public void GoToWorkLocation()
        {
            // No money check happens here or in GoToWork. The requirement is tested only by
            // IsEnoughMoneyToEnter.
            _workController.GoToWork(this);
        }
    }
}
