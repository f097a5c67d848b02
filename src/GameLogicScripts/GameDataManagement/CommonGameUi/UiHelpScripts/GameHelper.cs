using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    public static class GameHelper
    {
        public static void SetSprite(UISprite sprite, string spriteName)
        {
            sprite.spriteName = spriteName;
        }

        /// <summary>
        /// Gives the sprite the height, keeping its proportions, but no more than the maximum width.
        /// </summary>
        public static void SetSpriteSizeByHeight(UISprite sprite, int height, int maxWidth)
        {
            float aspect = (float) sprite.width / sprite.height;
            sprite.height = height;
            sprite.width = Mathf.Min(maxWidth, Mathf.RoundToInt(height * aspect));
        }

        public static Vector3 AbsVector(Vector3 vector)
        {
            return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
        }
    }
}
