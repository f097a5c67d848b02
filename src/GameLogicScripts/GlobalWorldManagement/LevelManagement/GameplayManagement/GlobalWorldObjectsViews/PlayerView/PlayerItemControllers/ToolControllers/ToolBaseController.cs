/*
 * Base of the held tools and templates. The owner calls Initialize to cache the transform and run
 * OnInitialize, SetSelectedItem to hand over the item and run OnItemSet, and ManualUpdate each
 * frame, which forwards to OnManualUpdate. Subclasses override these hooks, aim through the
 * player's world interaction controller and show or hide the interaction hint through UI events.
 * The pool hooks do nothing here.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.ObjectPooling;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    /// <summary>
    /// A tool or template the player holds: kept in the level's pool between uses, updated by its
    /// item controller, aiming through the player view's world interaction.
    /// </summary>
    public class ToolBaseController : MonoBehaviour, IPoolObject
    {
        protected ItemBase SelectedItem { get; set; }

        protected Transform CachedTransform { get; private set; }

        /// <summary>
        /// Looked up through the level singletons on every read, so it follows whichever player the
        /// gameplay manager holds at that moment.
        /// </summary>
        protected PlayerWorldInteractionController PlayerWorldInteractionController
        {
            get { return LevelManager.Instance.GameplayManager.Player.WorldInteractionController; }
        }

        public void Initialize()
        {
            // Cached before OnInitialize runs, so subclasses can already use CachedTransform
            // there.
            CachedTransform = transform;
            OnInitialize();
        }

        public void ManualUpdate(float deltaTime)
        {
            OnManualUpdate(deltaTime);
        }

        public void SetSelectedItem(ItemBase item)
        {
            SelectedItem = item;
            OnItemSet();
        }

        public Transform GetCachedTransform()
        {
            return CachedTransform;
        }

        public virtual void OnObjectPulled()
        {
        }

        public virtual void OnObjectGetFromPull()
        {
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnManualUpdate(float deltaTime)
        {
        }

        protected virtual void OnItemSet()
        {
        }

        /// <summary>
        /// With show false a hide event is sent and hint is ignored; with show true the hint key is
        /// localized before it is published.
        /// </summary>
        protected void ShowHint(bool show = false, string hint = null)
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject, show
                ? new UiEventBase(UiEventType.InteractWithObject, "ShowInteractionHint", Localization.Get(hint))
                : new UiEventBase(UiEventType.InteractWithObject, "HideInteractionHint"));
        }

        /// <summary>
        /// The hint for an object this tool does nothing with.
        /// </summary>
        protected string GetHintMessageWhenCantInteract(int interactiveType)
        {
            return "ui-hint_cant_apply_here";
        }
    }
}
