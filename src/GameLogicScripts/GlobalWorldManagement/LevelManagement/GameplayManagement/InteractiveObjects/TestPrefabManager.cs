/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

#pragma warning disable 67, 109


namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects
{
    public class TestPrefabManager : MonoBehaviour
    {
    }
}
