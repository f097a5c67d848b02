/*
 * Creates UI views from prefabs named by the caller, as children of this object, and tracks them
 * in one list for per-frame updates. Only one current screen is kept; dialogs, panels and tooltips
 * are created alongside it and live until they are destroyed.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using UnityEngine;

namespace CoreScripts.DisplayManagement.UiManagement.UiBaseControllers
{
    /// <summary>
    /// Lives on the UI root. Makes every view from its prefab by name as a child of the root,
    /// keeps the current screen (a new screen replaces it) and updates the views that exist.
    /// </summary>
    public class UiScreenController : MonoBehaviour
    {
        public UIRoot UIRoot { get; private set; }

        private UiBaseScreenView _currentScreenView;
        private readonly List<UiBaseView> _views = new List<UiBaseView>();

        public void Initialize()
        {
            UIRoot = GetComponent<UIRoot>();
        }

        /// <summary>
        /// Views destroyed since the last frame are dropped from the list here.
        /// </summary>
        public void ManualUpdate(float deltaTime)
        {
            // Destroy takes effect at the end of the frame, so a closed view stays listed until
            // this point, when Unity's == reports it as null.
            _views.RemoveAll(view => view == null);
            // A copy is walked so that a view's update can create or close views without breaking
            // the loop.
            foreach (var view in _views.ToArray())
            {
                view.ManualUpdate(deltaTime);
            }
        }

        public UiBaseScreenView ShowScreenView(string viewPrefabName)
        {
            if (_currentScreenView != null)
            {
                // The old screen is destroyed, not hidden, so a caller that kept its reference is
                // left holding a destroyed object.
                _currentScreenView.ManualDestroy();
            }

            // Screens get no show parameters, so their OnInitialize receives null.
            _currentScreenView = CreateView<UiBaseScreenView>(viewPrefabName, null);
            return _currentScreenView;
        }

        public UiBaseScreenView GetCurrentScreenView()
        {
            return _currentScreenView;
        }

        public void ShowCurrentScreenView()
        {
            // This needs a screen to have been shown first; with none, it throws a
            // NullReferenceException.
            _currentScreenView.Show();
        }

        public void HideCurrentScreenView()
        {
            _currentScreenView.Hide();
        }

        public UiBaseDialogView ShowDialogView(string viewPrefabName, Dictionary<string, object> showParams)
        {
            return CreateView<UiBaseDialogView>(viewPrefabName, showParams);
        }

        public UiBasePanelView ShowPanelView(string viewPrefabName, Dictionary<string, object> showParams)
        {
            return CreateView<UiBasePanelView>(viewPrefabName, showParams);
        }

        public UIbaseTooltip ShowTooltip(UiTooltipType tooltipType, Dictionary<string, object> showParams)
        {
            // The prefab name is the name of the enum member.
            return CreateView<UIbaseTooltip>(tooltipType.ToString(), showParams);
        }

        private T CreateView<T>(string viewPrefabName, Dictionary<string, object> showParams) where T : UiBaseView
        {
            var view = AssetResourcesManager.AddChildFromReference(gameObject, viewPrefabName).GetComponent<T>();
            _views.Add(view);
            // Initialize runs after the view is parented and listed, so OnInitialize already finds
            // the view under the root.
            view.Initialize(showParams);
            return view;
        }
    }
}
