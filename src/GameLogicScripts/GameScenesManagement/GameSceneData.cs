namespace GameLogicScripts.GameScenesManagement
{
    /// <summary>
    /// A scene that has finished loading.
    /// </summary>
    public class GameSceneData
    {
        public GameSceneType SceneType { get; private set; }

        public GameSceneData(GameSceneType sceneType)
        {
            SceneType = sceneType;
        }
    }
}
