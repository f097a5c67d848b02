/*
 * A hole in a brick wall that the player fills with putty over a timed interaction. StartInteract
 * resets the timer, and Interact returns progress scaled by the tool coefficient. FinishInteract
 * swaps in the putty material, disables the collider and publishes HoleClosed. A new hole is set
 * up with Initialize. A restored one uses SetSaveModel, which reapplies the putty state without
 * announcing it. The save model is updated in place and handed out through GetSaveModel.
 */
using UnityEngine;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameVisualManagement.Decals;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    public class BrickHoleInteractive : MonoBehaviour, IBaseWorldInteractiveObject
    {
        public bool InPuttyState;
        /// <summary>
        /// Seconds to fill the hole at tool coefficient 1.
        /// </summary>
        public float InteractTime = 2;
        
        private float _timer;
        private BrickHoleSaveModel _saveModel;

        private MeshRenderer _renderer;
        private Material _puttyMaterial;
        private DecalController _decalsController;

        private float _toolCoefficient = 1;

        #region IWorldInteractiveObject Implementation

        public int InteractiveType
        {
            // Needs Putty while open; once puttied it reports HookId instead.
            get { return InPuttyState ? (int) ItemBase.Type.HookId : (int) ItemBase.Type.Putty; }
        }

        #endregion

        /// <summary>
        /// Captures the transform at call time, so position and rotation must already be set.
        /// </summary>
        public void Initialize(string prefabName, string surfaceId)
        {
            InitializeMainData();

            _saveModel = new BrickHoleSaveModel();
            InPuttyState = false;

            _saveModel.PrefabName = prefabName;
            _saveModel.SurfaceId = surfaceId;
            _saveModel.Position = transform.position;
            _saveModel.Rotation = transform.localEulerAngles;
            _saveModel.InPuttyState = InPuttyState;
        }

        public void SetSaveModel(BrickHoleSaveModel saveModel)
        {
            // Loads the renderer, decal and putty material before SetPuttyState uses them.
            InitializeMainData();
            _saveModel = saveModel;
            if (_saveModel.InPuttyState)
            {
                // A restored hole is puttied silently, so HoleClosed is not published again.
                SetPuttyState(false);
            }
        }

        public BrickHoleSaveModel GetSaveModel()
        {
            return _saveModel;
        }
        
        private void InitializeMainData()
        {
            _decalsController = GetComponent<DecalController>();
            
            _renderer = GetComponent<MeshRenderer>();
            // The putty material comes from the "putty_hole" item's surface properties.
            _puttyMaterial = AssetResourcesManager.LoadMaterialFromReference(ItemBasePool.Instance.GetItem("putty_hole").SurfaceProperties.Material);
        }
        
        public string GetHint(int interactionType)
        {
            // The same hint for every interaction type.
            return "ui-hint_to_putty";
        }

        public void StartInteract(float coefficient = 1, int interactionType = 0, ItemBase data = null)
        {
            // Each start restarts the full countdown; a coefficient of 2 halves the time.
            _timer = InteractTime;

            _toolCoefficient = coefficient;
        }

        public void FinishInteract()
        {
            // Applies the putty whenever called, whatever the timer shows.
            SetPuttyState();
        }

        public void CancelInteract()
        {
        }

        public float Interact(float deltaTime)
        {
            // An already puttied hole reports no progress.
            if (InPuttyState) return 0;
            
            _timer -= deltaTime * _toolCoefficient;
            // Computed before the clamp, so the final tick can exceed 1. With InteractTime 2,
            // coefficient 1 and a timer at 0.2, a 0.5 tick gives timer -0.3 and progress 1.15.
            float progress = (1 - _timer / InteractTime);

            if (_timer <= 0)
            {
                _timer = 0;
            }

            return progress;
        }

        public void RemoveFromWall()
        {
            // Publishes before Destroy so listeners still get a live reference.
            EventBus.Instance.Publish(Topic.HouseEvents,
                new BaseEventBusMessage(Topic.HouseEvents, "HoleDestroy", this));
            Destroy(gameObject);
        }

        private void SetPuttyState(bool notify = true)
        {
            // Guards against applying the putty twice.
            if (!InPuttyState)
            {
                InPuttyState = true;

                _saveModel.InPuttyState = InPuttyState;

                SetPuttyMaterial();
                // Disabling the collider keeps later raycasts from hitting the filled hole.
                GetComponent<MeshCollider>().enabled = false;
                if (notify)
                {
                    EventBus.Instance.Publish(Topic.HouseEvents,
                        new BaseEventBusMessage(Topic.HouseEvents, "HoleClosed", this));
                }
            }
        }

        private void SetPuttyMaterial()
        {
            _renderer.material = _puttyMaterial;
            // Uses the decal's texture as the cutout so the putty takes the hole's shape.
            _renderer.material.SetTexture("_CutoutTexture", _decalsController.Material.mainTexture);
        }
    }

    public class BrickHoleSaveModel
    {
        public string SurfaceId;
        public string PrefabName;
        public Vector3 Position;
        public Vector3 Rotation;
        public bool InPuttyState;

        public BrickHoleSaveModel(JSONObject data = null)
        {
            if (data != null)
            {
                SurfaceId = MyJsonHelper.GetStringField(data, "surface_id");
                PrefabName =  MyJsonHelper.GetStringField(data, "prefab_name");
                Position = MyJsonHelper.GetVector3Field(data, "position");
                Rotation = MyJsonHelper.GetVector3Field(data, "rotation");
                // Stored under the key "is_puttied", not the field name.
                InPuttyState = MyJsonHelper.GetBoolField(data, "is_puttied");
            }
        }

        public JSONObject GetSerializedJson()
        {
            JSONObject json = new JSONObject();

            json.AddField("surface_id", SurfaceId);
            json.AddField("prefab_name", PrefabName);
            json.AddField("is_puttied", InPuttyState);
            MyJsonHelper.AddVector3(json, Position, "position");
            MyJsonHelper.AddVector3(json, Rotation, "rotation");

            return json;
        }
    }
}
