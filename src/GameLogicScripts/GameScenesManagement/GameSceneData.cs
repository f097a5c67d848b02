namespace GameLogicScripts.GameScenesManagement
{
    /// <summary>
    /// A scene that has finished loading.
    /// </summary>
    public class GameSceneData
    {
        public string SceneName { get; private set; }
        public GameSceneType SceneType { get; private set; }

        public GameSceneData(string sceneName, GameSceneType sceneType)
        {
            SceneName = sceneName;
            SceneType = sceneType;
        }
    }
}
