using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    public static class GameHelper
    {
        public static void SetSprite(UISprite sprite, string spriteName)
        {
            sprite.spriteName = spriteName;
        }

        public static Vector3 AbsVector(Vector3 vector)
        {
            return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
        }
    }
}
