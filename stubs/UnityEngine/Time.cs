// Stand-in for Unity's API: Time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        private static double _time;
        private static double _unscaledTime;
        private static double _realtime;
        private static float _deltaTime;
        private static float _unscaledDeltaTime;
        private static float _timeScale = 1f;
        private static float _fixedDeltaTime = 0.02f;
        private static int _frameCount;

        public static float deltaTime => _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static float smoothDeltaTime => _deltaTime;
        public static float time => (float)_time;
        public static double timeAsDouble => _time;
        public static float unscaledTime => (float)_unscaledTime;
        public static float realtimeSinceStartup => (float)_realtime;
        public static double realtimeSinceStartupAsDouble => _realtime;
        public static int frameCount => _frameCount;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        public static float fixedDeltaTime
        {
            get => _fixedDeltaTime;
            set => _fixedDeltaTime = value;
        }

        internal static void Advance(float unscaledDelta)
        {
            _unscaledDeltaTime = unscaledDelta;
            _deltaTime = unscaledDelta * _timeScale;
            _time += _deltaTime;
            _unscaledTime += unscaledDelta;
            _realtime += unscaledDelta;
            _frameCount++;
        }

        internal static void ResetTime()
        {
            _time = 0;
            _unscaledTime = 0;
            _realtime = 0;
            _deltaTime = 0f;
            _unscaledDeltaTime = 0f;
            _timeScale = 1f;
            _frameCount = 0;
        }
    }
}
