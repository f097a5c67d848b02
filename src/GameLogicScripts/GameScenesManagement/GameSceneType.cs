/*
 * Lists the kinds of scene a finished load can report.
 */
namespace GameLogicScripts.GameScenesManagement
{
    public enum GameSceneType
    {
        GameLevel
    }
}
