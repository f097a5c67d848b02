using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    /// <summary>
    /// What a slide view pages through: the prefab of a screen, how many screens there are, and
    /// how a screen is set up once and filled with the data of its page.
    /// </summary>
    public abstract class SlideScreenAdapter
    {
        public abstract string GetScreenPrefabName();

        public abstract int GetScreensCount();

        public abstract void InitializeScreenItem(GameObject screen);

        public abstract void UpdateScreenItem(GameObject screen, int dataindex);
    }
}
