 /*
  * A piece of garbage the player removes by holding an interaction. StartInteract sets a
  * countdown, Interact is called each frame and returns progress from 0 to 1, and FinishInteract
  * plays a sound, announces the removal on the event bus and destroys the object. The pose and
  * prefab are kept in a GarbageSaveModel that Initialize creates fresh or SetSaveModel takes from
  * loaded data. One of those two must run before GetSaveModel, which reads the model.
  */
 using System;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.SoundManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    public class GarbageInteractive : MonoBehaviour, IBaseWorldInteractiveObject
    {        
        public float InteractTime = 1.5f;
        public Bounds Bounds;

        private float _timer;
        private float _toolCoefficient = 1f;
        private GarbageSaveModel _saveModel;
        private string _roomId;

        public int InteractiveType
        {
            get
            {
                // Constant type code for this object; the vacuum-cleaner garbage returns 8192
                // instead.
                return 2;        
            }
        }
        
        public void Initialize(string prefabName, string roomId)
        {
            _roomId = roomId;
	        _saveModel = new GarbageSaveModel();
	        _saveModel.PrefabName = prefabName;
	        _saveModel.Position = transform.position;
	        _saveModel.Rotation = transform.localEulerAngles;
        }

	    public void SetSaveModel(GarbageSaveModel saveModel, string roomId)
	    {
		    _roomId = roomId;
		    _saveModel = saveModel;
	    }
	    
        public GarbageSaveModel GetSaveModel()
        {
	        // Position and rotation are copied from the transform on every call, so the saved pose
	        // follows the object even if it moved after Initialize.
	        _saveModel.Position = transform.position;
	        _saveModel.Rotation = transform.localEulerAngles;
            return _saveModel;
        }

	    public string GetParentRoomId()
	    {
		    return _roomId;
	    }

	    public string GetHint(int interactionType)
        {
            return "ui-hint_take_garbage";
        }

        public void StartInteract(float coefficient = 1f, int interactionType = 0, ItemBase data = null)
        {
            // Here the coefficient lengthens the countdown: coefficient 2 turns the 1.5 s default
            // into 3 s. The vacuum-cleaner garbage uses it the other way.
            _timer = InteractTime * coefficient;
            _toolCoefficient = coefficient;
        }

        public void FinishInteract()
        {
            // Unity's integer Random.Range excludes the upper bound, so the clip suffix is 1 or 2.
            SoundManager.Instance.PlayGameFxForced("garbage_collect_" + Random.Range(1, 3));
            // An empty room id and the "backyard" room both go to the backyard topic; every other
            // room goes to the house topic.
            if (string.IsNullOrEmpty(_roomId) || _roomId == "backyard")
            {
                EventBus.Instance.Publish(Topic.BackyardItemUpdateEvents, new BaseEventBusMessage(Topic.BackyardItemUpdateEvents, "DestroyGarbage", this));
            }
            else
            {
                EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "DestroyGarbage", this));
            }
            // Destroy only takes effect at the end of the frame, so the object is hidden first to
            // vanish at once.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        public void CancelInteract()
        {
        }

        public float Interact(float deltaTime)
        {
            // The timer is clamped at 0, so the returned progress never goes past 1.
            _timer -= deltaTime;
            if (_timer <= 0f)
            {
                _timer = 0f;
            }
            // Progress from 0 to 1 of the scaled time. With coefficient 2 the timer starts at 3, so
            // after 1.5 s progress is 1 - 1.5/3 = 0.5, and it reaches 1 at 3 s.
            return 1f - (_timer / (InteractTime * _toolCoefficient));
        }
    }
}
