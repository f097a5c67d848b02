/*
 * Drives the placement template shown while the player holds an interior item tool. Every 0.1 s it
 * raycasts from the camera centre and snaps the template either onto a matching InteriorPlacer,
 * shown white with a price hint, or onto a grid point above the nearest floor, shown red with a
 * plain hint. PlaceInteriorItem then puts the selected item on the current placer, charging hard
 * currency unless work mode and the current quest make it free. Taking the object from the pool
 * resets its state and reads work mode and the quest manager, and OnItemSet then sets the free
 * flag for the newly selected item.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using Firebase.Analytics;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems
{
    public class InteriorPlacerItemTemplateController : ToolBaseController
    {
        /// <summary>
        /// Entries may be null; SetTemplateColor skips them.
        /// </summary>
        public MaterialLink[] MaterialsToColor;
        /// <summary>
        /// Up direction the template gets whenever it is not snapped to a placer.
        /// </summary>
        public Vector3 GlobalOrientation = Vector3.up;
        private PlayerQuestManager _playerQuestManager;
        /// <summary>
        /// Floor heights of the current location, read once in OnInitialize and searched by
        /// RoundHeightToFloor.
        /// </summary>
        private System.Collections.Generic.List<float> _floorsHeightData;
        /// <summary>
        /// Counts down to the next raycast; starting at zero makes the first update raycast at
        /// once.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Placer the last raycast snapped to, or null; PlaceInteriorItem acts only on this one.
        /// </summary>
        private InteriorPlacer _currentPlacer;
        /// <summary>
        /// Sampled once per retrieval from the pool, not every frame.
        /// </summary>
        private bool _workMode;
        private bool _freePlace;
        
        protected override void OnInitialize()
        {
            _floorsHeightData = GlobalWorldController.Instance.GameLocationManager.CurrentLocation.FloorsData;
        }

        public override void OnObjectGetFromPull()
        {
            // Clears leftovers from the previous use of this pooled object and starts red until a
            // placer is found.
            _currentPlacer = null;
            _freePlace = false;
            _workMode =
                GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.
                    PlayerWorkController.IsOnWorkNow();
            _playerQuestManager =
                GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerQuestManager;
            
            SetTemplateColor(Color.red);
        }

        protected override void OnItemSet()
        {
            // Recomputes the free flag for the new item before any hint shows its price.
            CheckFreePlacingForThisItem();
            
            ShowHint(false);
        }

        protected override void OnManualUpdate(float deltaTime)
        {
            _timer -= deltaTime;
            if(_timer <= 0)
            {
                // Limits raycasts to one per 0.1 s of accumulated delta time.
                _timer = 0.1f;
            
                RaycastHit hit;
                if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out hit, 5))
                {
                    // Only a collider carrying a placer that accepts the selected item snaps the
                    // template; any other hit falls through to free positioning.
                    var placer = hit.collider.GetComponent<InteriorPlacer>();
                    if (placer != null && placer.IsPlacerForItem(SelectedItem))
                    {
                        _currentPlacer = placer;
                        SetTemplateColor(Color.white);
                        
                        CachedTransform.position = _currentPlacer.CachedTransform.position;
                        CachedTransform.eulerAngles = _currentPlacer.CachedTransform.eulerAngles;
                        
                        // The hint reads e.g. "150$" for a shop price of 150, or "0$" when the
                        // placement is free.
                        ShowHint(true, string.Format(GetCurrentPriceFormatText(), _freePlace ? 0 : SelectedItem.BaseProperties.ShopPrice.Value));
                    }
                    else
                    {
                        _currentPlacer = null;
                        Vector3 rayPoint = hit.point;
                        // Snaps x and z to a 0.05 grid by subtracting the remainder; C# %
                        // truncates toward zero, so 1.237 becomes about 1.2 and -1.237 about -1.2.
                        rayPoint.x = rayPoint.x - rayPoint.x % 0.05f;
                        rayPoint.z = rayPoint.z - rayPoint.z % 0.05f;
                        // Height becomes the floor below the hit plus 1; e.g. floors 0, 3, 6 and a
                        // hit at 4.2 give 3 + 1 = 4.
                        rayPoint.y = RoundHeightToFloor(rayPoint.y) + 1;
                    
                        SetTemplateColor(Color.red);
                        CachedTransform.position = rayPoint;
                        CachedTransform.up = GlobalOrientation;
                    
                        ShowHint();
                    }
                
                
                }
            }
            
        }

        public void PlaceInteriorItem()
        {
            // Nothing can be placed unless the latest raycast landed on a matching placer that is
            // still free.
            if (_currentPlacer == null || !_currentPlacer.IsFree()) return;

            if (_workMode)
            {
                // Free placement charges nothing and passes true as the second argument; the free
                // flag is then recomputed against the quest before the next placement.
                if (_freePlace)
                {
                    _currentPlacer.PlaceItemHere(SelectedItem, true, true);
                    
                    CheckFreePlacingForThisItem();
                }
                else
                {
                    // PayPrice gates placement: when it returns false nothing is placed and no
                    // sound plays.
                    if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value))
                    {
                        _currentPlacer.PlaceItemHere(SelectedItem, false, true);
                        
                        CoreScripts.SoundManagement.SoundManager.Instance.PlayGameFxForced("money");
                    }
                }
            }
            else
            {
                if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value))
                {
                    _currentPlacer.PlaceItemHere(SelectedItem, false, true);
                
                    CoreScripts.SoundManagement.SoundManager.Instance.PlayGameFxForced("money");
                
                    // Only the purchase made outside work mode logs the analytics event, using the
                    // item's first name.
                    FirebaseAnalytics.LogEvent("PlaceItem", new[]
                    {
                        new Parameter("item_name", SelectedItem.Names[0]),
                    });
                }
            }
        }

        private void SetTemplateColor(Color color)
        {

            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                var materialLink = MaterialsToColor[i];
                
                if (materialLink == null)
                    continue;
                
                MaterialsToColor[i].GetInstanceMaterial().color = color;
            }       
        }

        private float RoundHeightToFloor(float height)
        {
            // Scans from the end and returns the first entry strictly below height; with ascending
            // heights this is the highest floor under the point. If no entry qualifies, the height
            // is returned unchanged.
            for (int i = _floorsHeightData.Count - 1; i >= 0; i--)
            {
                if(_floorsHeightData[i] < height)
                    return _floorsHeightData[i];
            }

            return height;
        }

        private void CheckFreePlacingForThisItem()
        {
            // False outside work mode, whatever the quest holds.
            _freePlace = _workMode && _playerQuestManager.CurrentQuest.IsItemForAnyTask(SelectedItem);
        }

        private string GetCurrentPriceFormatText()
        {
            return "{0}$";
        }
    }
}
