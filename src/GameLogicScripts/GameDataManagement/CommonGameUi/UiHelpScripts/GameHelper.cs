namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    public static class GameHelper
    {
        public static void SetSprite(UISprite sprite, string spriteName)
        {
            sprite.spriteName = spriteName;
        }
    }
}
