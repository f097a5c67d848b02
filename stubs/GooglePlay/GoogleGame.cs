// Stand-in for the Google Play Games sign-in plugin: a plain stand-in that never signs in.
using UnityEngine;

namespace Plugins.Android
{
    public class GoogleGame
    {
        private static GoogleGame _instance;

        public static GoogleGame Instance()
        {
            if (_instance == null)
            {
                _instance = new GoogleGame();
            }

            return _instance;
        }

        public void login(bool silent, bool forceInteractive)
        {
            Debug.Log("GoogleGame: sign-in is not available here; playing signed out");
        }
    }
}
