/*
 * Putty bucket placed on a surface, offering a timed "collect putty" interaction beside the base
 * move interaction. Unlike the paint bucket it has no use count: each completed collection only
 * publishes a surface update. StartInteract stores the interaction type and the other calls branch
 * on it, forwarding set/take to the base class.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using DG.Tweening;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems
{
    public class PuttyBucketInteractive : SurfacePlacingItemPlacedController
    {
        [Header("PuttyBucket")]
        [Space]
        public float InteractTime = 2f;

        private float _timer;
        private float _toolCoefficient = 1;
        private int _currentInteractionType = 0;

        public override int InteractiveType
        {
            get
            {
                // Only pick-up while moving; otherwise putty collection and set/take.
                return IsMovingNow ? InteractivesTypes.PickUp : InteractivesTypes.SurfacePlacingItemPuttyBucket | InteractivesTypes.SurfacePlacingItemSetTake;
            }
        }

        public override string GetHint(int interactionType)
        {
            if ((interactionType & InteractivesTypes.SurfacePlacingItemPuttyBucket) != 0)
            {
                return "ui-hint_collect_the_putty";
            }
            return base.GetHint(interactionType);
        }

        public override void StartInteract(float coefficient = 1, int interactionType = 0, ItemBase data = null)
        {
            _currentInteractionType = interactionType;
            // Putty is tested before set/take, so a type with both bits counts as putty
            // collection.
            if ((interactionType & InteractivesTypes.SurfacePlacingItemPuttyBucket) != 0)
            {
                _timer = InteractTime;
                _toolCoefficient = coefficient;
            }
            else if ((interactionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                base.StartInteract(coefficient, interactionType, data);
            }
        }

        public override void FinishInteract()
        {
            if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemPuttyBucket) != 0)
            {
                // Completion changes no state here; it only publishes an Updated message.
                EventBus.Instance.Publish(Topic.SurfacePlacingUpdateEvents, new SurfacePlacingUpdateMessage(this, SurfacePlacingeUpdateType.Updated));
            }
            else if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                base.FinishInteract();
            }
        }

        public override void CancelInteract()
        {
            // Cancelling putty collection does nothing.
            if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemPuttyBucket) != 0)
            {
            }
            else if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                base.CancelInteract();
            }
        }

        public override float Interact(float deltaTime)
        {
            if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemPuttyBucket) != 0)
            {
                // Progress is the elapsed share of InteractTime, scaled by the coefficient; e.g. 2
                // s, coefficient 1 and delta 0.5 give 0.25, and it reaches 1 once the timer is
                // clamped at zero.
                _timer -= deltaTime * _toolCoefficient;
                if (_timer <= 0)
                {
                    _timer = 0;
                }
                return 1 - _timer / InteractTime;
            }
            else if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                return base.Interact(deltaTime);
            }

            // Neither bit set: no progress is reported.
            return 0;
        }
    }
}
