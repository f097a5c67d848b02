// Stand-in for the game's sound player: there is no audio device here, so the effects are asked
// for by name and nothing is played.
namespace CoreScripts.SoundManagement
{
    public class SoundManager
    {
        public static SoundManager Instance { get; } = new SoundManager();

        public void PlayGameFx(string soundName)
        {
        }

        public void PlayGameFxForced(string soundName, float delay = 0f, float volume = 1f, bool loop = false)
        {
        }

        public void StopGameFx(string soundName, float fade = 0f)
        {
        }
    }
}
