/*
 * Garbage that is removed with a vacuum cleaner, using the same interaction cycle as other world
 * objects: StartInteract resets a countdown, Interact advances it each frame and reports progress
 * from 0 to 1, and FinishInteract publishes a house event and destroys the object. The tool
 * coefficient speeds the countdown up instead of lengthening it. Its pose and prefab are kept in a
 * ShardsOfGlassSaveModel, set by Initialize or SetSaveModel before GetSaveModel reads it. Unlike
 * plain garbage it has no room id and plays no sound.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.SoundManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    public class VacuumCleanerGarbageInteractive : MonoBehaviour, IBaseWorldInteractiveObject
    {         
        public float InteractTime = 2f;

        private float _timer;
        private ShardsOfGlassSaveModel _saveModel;
        private float _toolCoefficient = 1f;

        public int InteractiveType
        {
            get
            {
                // Constant type code for this object; plain garbage returns 2.
                return 8192;        
            }
        }
        
        /// <summary>
        /// The model records only the prefab name and the current pose of the transform.
        /// </summary>
        public void Initialize(string surfaceId, string prefabName)
        {
            _saveModel = new ShardsOfGlassSaveModel();
            _saveModel.PrefabName = prefabName;
            _saveModel.Position = transform.position;
            _saveModel.Rotation = transform.localEulerAngles;
        }

        public void SetSaveModel(ShardsOfGlassSaveModel saveModel)
        {
            _saveModel = saveModel;
        }
        
        public ShardsOfGlassSaveModel GetSaveModel()
        {
            // Pose is refreshed from the transform on each call, so saving after a move stores the
            // new place.
            _saveModel.Position = transform.position;
            _saveModel.Rotation = transform.localEulerAngles;
            return _saveModel;
        }

        public string GetHint(int interactionType)
        {
            return "ui-hint_clean_up";
        }

        public void StartInteract(float coefficient = 1f, int interactionType = 0, ItemBase data = null)
        {
            // The timer always starts at the full InteractTime. With coefficient 2 it drops 1 s
            // after 0.5 s, giving progress 0.5, and it reaches 0 at 1 s.
            _timer = InteractTime;
            _toolCoefficient = coefficient;
        }

        public void FinishInteract()
        {
            // Always published on the house topic, whatever room the object is in.
            EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "DestroyVacuumCleanerGarbage", this));
            Destroy(gameObject);
        }

        public void CancelInteract()
        {
        }

        public float Interact(float deltaTime)
        {
            // The tool coefficient speeds up the countdown.
            _timer -= deltaTime * _toolCoefficient;
            if (_timer <= 0f)
            {
                _timer = 0f;
            }
            // Progress in 0..1, measured against InteractTime.
            return 1f - (_timer / InteractTime);
        }
    }
}
