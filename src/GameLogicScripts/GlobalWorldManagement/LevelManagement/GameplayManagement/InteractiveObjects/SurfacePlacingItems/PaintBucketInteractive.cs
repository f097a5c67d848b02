/*
 * Paint bucket placed on a surface. Besides the base move interaction it offers a timed "collect
 * paint" interaction that can be done MaxRetries times. Each completed collection lowers the
 * visible paint mesh, hides it when the bucket is empty and publishes a surface update; the
 * remaining count travels in the base save model. StartInteract stores the interaction type, and
 * Interact, FinishInteract and CancelInteract branch on it, passing set/take interactions to the
 * base class.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using DG.Tweening;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems
{
    public class PaintBucketInteractive : SurfacePlacingItemPlacedController
    {
        [Header("PaintBucket")]
        [Space]
        public float GetPaintInteractTime;
        
        /// <summary>
        /// Overwritten from the item's surface color in Initialize.
        /// </summary>
        public Color Color;
        public MeshRenderer TargetMeshRenderer;

        /// <summary>
        /// Collections available from a full bucket; also the divisor for the paint level.
        /// </summary>
        public int MaxRetries = 3;

        private float _timer;
        private float _toolCoefficient = 1;
        /// <summary>
        /// Stored by StartInteract so the later calls know which interaction is running.
        /// </summary>
        private int _currentInteractionType = 0;
        public int CurrentRetries { get; private set; }
        

        public override int InteractiveType
        {
            get
            {
                // While the bucket is being moved only pick-up is offered; otherwise both the
                // paint collection and set/take bits are set.
                return IsMovingNow ? InteractivesTypes.PickUp : InteractivesTypes.SurfacePlacingItemPaintBucket | InteractivesTypes.SurfacePlacingItemSetTake;
            }
        }

        public override void Initialize(ItemBase mainItem, bool isFree, RoomController parentRoomController)
        {
            base.Initialize(mainItem, isFree, parentRoomController);
            Color = mainItem.SurfaceProperties.Color;
            TargetMeshRenderer.material.color = Color;
            
            // A freshly placed bucket starts full.
            CurrentRetries = MaxRetries;
        }

        public override void RestoreFromSaveModel(SurfacePlacingItemPlacedSaveModel saveModel, RoomController parentRoomController)
        {
            base.RestoreFromSaveModel(saveModel, parentRoomController);
            
            CurrentRetries = saveModel.PaintBucketRetriesLeft;
            TargetMeshRenderer.material.color = MainItem.SurfaceProperties.Color;
            
            // A restored bucket shows its saved level rather than full.
            RecalcPaintLevel();
        }

        public override SurfacePlacingItemPlacedSaveModel GetSaveModel()
        {
            var saveModel = base.GetSaveModel();
            saveModel.PaintBucketRetriesLeft = CurrentRetries;
            return saveModel;
        }

        public override string GetHint(int interactionType)
        {
            if ((interactionType & InteractivesTypes.SurfacePlacingItemPaintBucket) != 0)
            {
                return "ui-hint_collect_the_paint";
            }
            return base.GetHint(interactionType);
        }

        public override void StartInteract(float coefficient = 1, int interactionType = 0, ItemBase data = null)
        {
            _currentInteractionType = interactionType;
            // The paint bit is tested first, so a type carrying both bits is handled as paint
            // collection.
            if ((interactionType & InteractivesTypes.SurfacePlacingItemPaintBucket) != 0)
            {
                _timer = GetPaintInteractTime;
                _toolCoefficient = coefficient;
            }
            else if ((interactionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                base.StartInteract(coefficient, interactionType, data);
            }
        }

        public override void FinishInteract()
        {
            if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemPaintBucket) != 0)
            {
                // Spends one collection and keeps the count between 0 and MaxRetries.
                CurrentRetries = Mathf.Clamp(CurrentRetries -= 1, 0,MaxRetries);
                RecalcPaintLevel();
                EventBus.Instance.Publish(Topic.SurfacePlacingUpdateEvents, new SurfacePlacingUpdateMessage(this, SurfacePlacingeUpdateType.Updated));
            }
            else if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                base.FinishInteract();
            }
        }

        private void RecalcPaintLevel()
        {
            if (CurrentRetries == 0)
            {
                TargetMeshRenderer.gameObject.SetActive(false);
            }
            else
            {
                // Tweens the paint surface over 0.2 s to a height between 0.46 when full and 0.028
                // when empty; e.g. 2 of 3 left gives t = 1/3 and y of about 0.316.
                TargetMeshRenderer.transform.DOLocalMoveY(Mathf.Lerp(0.46f, 0.028f, 1 - (float)CurrentRetries / (float)MaxRetries),0.2f);
            }
        }

        public override void CancelInteract()
        {
            // Cancelling paint collection does nothing; only set/take cancels go to the base.
            if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemPaintBucket) != 0)
            {
            }
            else if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                base.CancelInteract();
            }
        }

        public override float Interact(float deltaTime)
        {
            if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemPaintBucket) != 0)
            {
                // A higher tool coefficient drains the timer faster; e.g. time 2, coefficient 2
                // and delta 0.25 leave 1.5 and return a progress of 0.25.
                _timer -= deltaTime * _toolCoefficient;
                if (_timer <= 0)
                {
                    // Clamped at zero so progress stops at 1.
                    _timer = 0;
                }

                return 1 - _timer / GetPaintInteractTime;
            }
            else if ((_currentInteractionType & InteractivesTypes.SurfacePlacingItemSetTake) != 0)
            {
                return base.Interact(deltaTime);
            }

            // With no matching bit, no progress is reported.
            return 0;
        }
    }
}
