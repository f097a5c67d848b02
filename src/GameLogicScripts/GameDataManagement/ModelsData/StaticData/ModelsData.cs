/*
 * Gives the items of ItemBasePool.Instance as an IEnumerable. Each read of AllItemsList asks the
 * pool again, so nothing is kept here.
 */
using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;

namespace GameLogicScripts.GameDataManagement.ModelsData.StaticData
{
    /// <summary>
    /// The game's static data as lists.
    /// </summary>
    public static class ModelsData
    {
        public static IEnumerable<ItemBase> AllItemsList
        {
            get { return ItemBasePool.Instance.AllItems; }
        }
    }
}
