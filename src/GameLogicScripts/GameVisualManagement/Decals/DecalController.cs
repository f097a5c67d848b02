using UnityEngine;

namespace GameLogicScripts.GameVisualManagement.Decals
{
    /// <summary>
    /// A decal laid on a surface; Material holds its texture, which a wall hole also uses as the
    /// cut-out of its putty patch.
    /// </summary>
    public class DecalController : MonoBehaviour
    {
        public Material Material;
    }
}
