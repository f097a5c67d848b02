/*
 * A MonoBehaviour holding one public UniqueId string, marked to execute in edit mode too.
 */
using UnityEngine;

#pragma warning disable 67, 109


namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects
{
    [ExecuteInEditMode]
    public class UniqueIdComponent : MonoBehaviour
    {
        public string UniqueId;
    }
}
