namespace GameLogicScripts.GlobalWorldManagement.LocationManagement
{
    /// <summary>
    /// A place the player can be: its name (also the prefix of its save files) and its scene.
    /// </summary>
    public class GameLocation
    {
        public string Name { get; private set; }
        public string SceneName { get; private set; }

        public GameLocation(string name, JSONObject json)
        {
            Name = name;
            SceneName = json["scene"].str;
        }
    }
}
