// Stand-in for Unity's API: Time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        private static double _time;
        private static float _deltaTime;
        private static float _timeScale = 1f;
        private static int _frameCount;

        public static float deltaTime => _deltaTime;
        public static double timeAsDouble => _time;
        public static int frameCount => _frameCount;

        /// <summary>
        /// deltaTime is not capped here, whereas Unity limits it to Time.maximumDeltaTime.
        /// </summary>
        internal static void Advance(float unscaledDelta)
        {
            _deltaTime = unscaledDelta * _timeScale;
            _time += _deltaTime;
            _frameCount++;
        }

        internal static void ResetTime()
        {
            _time = 0;
            _deltaTime = 0f;
            _timeScale = 1f;
            _frameCount = 0;
        }
    }
}
