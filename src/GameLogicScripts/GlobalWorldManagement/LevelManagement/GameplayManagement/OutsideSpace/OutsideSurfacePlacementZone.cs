/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace
    {
    public class OutsideSurfacePlacementZone : MonoBehaviour
        {
        }
}
