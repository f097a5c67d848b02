/*
 * A dirt spot on a surface that the player cleans with a broom over a timed interaction. Progress
 * comes from a countdown scaled by the tool coefficient. FinishInteract publishes DestroyDirtySpot
 * and destroys the object. The owning room id is kept outside the save model and must be passed in
 * both Initialize and SetSaveModel.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    public class DirtySpotInteractive : MonoBehaviour, IBaseWorldInteractiveObject
    {
        public float InteractTime = 2f;

        private float _toolCoefficient = 1;

        /// <summary>
        /// Not part of DirtySpotSaveModel, so callers supply it on both creation and restore.
        /// </summary>
        private string _roomId;
        private float _timer;
        private bool _isInteractNow;
        private DirtySpotSaveModel _saveModel;

        #region IWorldInteractiveObject implementation
        public int InteractiveType => (int) ItemBase.Type.Broom;
        #endregion

        public void Initialize(string surfaceId, string prefabName, string roomId)
        {
            _roomId = roomId;

            _saveModel = new DirtySpotSaveModel();
            _saveModel.SurfaceId = surfaceId;
            _saveModel.PrefabName = prefabName;
            _saveModel.Position = transform.position;
            _saveModel.Rotation = transform.localEulerAngles;
            // Scale is saved too, unlike the pose-only brick hole.
            _saveModel.Scale = transform.localScale;
        }

        public string GetParentRoomId()
        {
            return _roomId;
        }

        public void SetSaveModel(DirtySpotSaveModel saveModel, string roomId)
        {
            _roomId = roomId;
            _saveModel = saveModel;
        }

        public DirtySpotSaveModel GetSaveModel()
        {
            return _saveModel;
        }
        
        public string GetHint(int interactionType)
        {
            return "ui-hint_clean_up";
        }

        public void StartInteract(float coefficient = 1, int interactionType = 0, ItemBase data = null)
        {
            _isInteractNow = true;
            _timer = InteractTime;

            _toolCoefficient = coefficient;
        }

        /// <summary>
        /// Publishes first; Unity destroys the object at the end of the frame.
        /// </summary>
        public void FinishInteract()
        {
            _isInteractNow = false;
            EventBus.Instance.Publish(Topic.HouseEvents,
                new BaseEventBusMessage(Topic.HouseEvents, "DestroyDirtySpot", this));
            Destroy(gameObject);
        }

        public void CancelInteract()
        {
            // Cancelling keeps the timer, but the next StartInteract resets it, so partial
            // progress is lost.
            if (_isInteractNow)
            {
                _isInteractNow = false;
            }
        }

        public float Interact(float deltaTime)
        {
            _timer -= deltaTime * _toolCoefficient;
            // With InteractTime 2 and coefficient 2, a 0.25 tick takes the timer from 2 to 1.5,
            // giving progress 0.25.
            float progress = (1 - _timer / InteractTime);
            if (_timer <= 0)
            {
                _timer = 0;
            }

            return (progress);
        }
    }
}
