// Stand-in for DOTween (DG.Tweening): tweens advance in the engine's frame loop with real interpolation and the eases the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four of DOTween's many eases exist here. Evaluate maps anything it does not name to
    /// OutQuad.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
    }

    /// <summary>
    /// DOTween's LoopType also has Yoyo, which this stub lacks, so back-and-forth loops cannot be
    /// expressed here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Incremental,
    }

    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd, which this stub lacks.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
    }

    // One tween of up to four floats; the start value is read on its first update, one frame after creation.
    public class Tweener
    {
        private readonly Object _target;
        private readonly Func<Vector4> _get;
        private readonly Action<Vector4> _set;
        private readonly Vector4 _endValue;
        private readonly float _duration;
        private readonly bool _shortestAngles;
        private readonly int _createdFrame = Time.frameCount;
        private Ease _ease = Ease.OutQuad;
        private bool _relative;
        private int _loops = 1;
        private LoopType _loopType;
        private TweenCallback _onStart;
        private TweenCallback _onComplete;
        private bool _active = true;
        private bool _started;
        private int _loopsDone;
        private float _elapsed;
        private Vector4 _start;
        private Vector4 _change;

        internal Tweener(Object target, Func<Vector4> get, Action<Vector4> set, Vector4 endValue, float duration, bool shortestAngles)
        {
            _target = target;
            _get = get;
            _set = set;
            _endValue = endValue;
            _duration = duration;
            _shortestAngles = shortestAngles;
            TweenRunner.Add(this);
        }

        public Tweener OnStart(TweenCallback action)
        {
            _onStart = action;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tweener SetRelative()
        {
            _relative = true;
            return this;
        }

        /// <summary>
        /// In DOTween the loop type is optional and defaults to Restart; here it must always be
        /// given.
        /// </summary>
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            _loops = loops;
            _loopType = loopType;
            return this;
        }

        /// <summary>
        /// DOTween's Kill takes an optional complete flag that jumps the target to its end value
        /// and can fire OnComplete. This stub only deactivates the tween, leaving the target where
        /// it is, with no callback.
        /// </summary>
        public void Kill() => _active = false;

        public bool IsActive() => _active;

        internal void Advance(float deltaTime)
        {
            if (!_active || Time.frameCount == _createdFrame)
            {
                return;
            }
            if (_target == null)
            {
                _active = false;
                return;
            }
            if (!_started)
            {
                _started = true;
                _start = _get();
                _change = _relative ? _endValue : Add(_endValue, _start, -1f);
                if (_shortestAngles)
                {
                    _change = new Vector4(ShortestAngle(_change.x), ShortestAngle(_change.y), ShortestAngle(_change.z), 0f);
                }
                _onStart?.Invoke();
                if (!_active || _target == null)
                {
                    _active = false;
                    return;
                }
            }
            _elapsed += deltaTime;
            while (_duration <= 1e-6f || _elapsed + 1e-5f >= _duration)
            {
                if (_duration <= 1e-6f || (_loops >= 0 && _loopsDone + 1 >= _loops))
                {
                    _set(Add(_start, _change, 1f));
                    _active = false;
                    _onComplete?.Invoke();
                    return;
                }
                _elapsed -= _duration;
                _loopsDone++;
                if (_loopType == LoopType.Incremental)
                {
                    _start = Add(_start, _change, 1f);
                }
            }
            _set(Add(_start, _change, Evaluate(_ease, Mathf.Clamp01(_elapsed / _duration))));
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                default:
                    return t * (2f - t);
            }
        }

        private static float ShortestAngle(float delta) => ((delta % 360f) + 540f) % 360f - 180f;

        private static Vector4 Add(Vector4 a, Vector4 d, float t) => new Vector4(a.x + d.x * t, a.y + d.y * t, a.z + d.z * t, a.w + d.w * t);
    }

    // Hidden DontDestroyOnLoad behaviour whose Update advances the live tweens; Engine.Reset destroys it and its tweens.
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _instance;
        private readonly List<Tweener> _tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenRunner>();
            }
            _instance._tweens.Add(tween);
        }

        private void Update()
        {
            foreach (Tweener tween in _tweens.ToArray())
            {
                try
                {
                    tween.Advance(Time.deltaTime);
                }
                catch (Exception e)
                {
                    tween.Kill();
                    Engine.ReportException(e, this);
                }
            }
            _tweens.RemoveAll(t => !t.IsActive());
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => V(target.localScale), v => target.localScale = V3(v), V(endValue), duration, false);
        }

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector4(target.localScale.z, 0f, 0f, 0f),
                v => target.localScale = new Vector3(target.localScale.x, target.localScale.y, v.x), new Vector4(endValue, 0f, 0f, 0f), duration, false);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector4(target.localPosition.x, 0f, 0f, 0f),
                v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), new Vector4(endValue, 0f, 0f, 0f), duration, false);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector4(target.localPosition.y, 0f, 0f, 0f),
                v => target.localPosition = new Vector3(target.localPosition.x, v.x, target.localPosition.z), new Vector4(endValue, 0f, 0f, 0f), duration, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, () => V(target.localEulerAngles), v => target.localEulerAngles = V3(v), V(endValue), duration, mode == RotateMode.Fast);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return new Tweener(target, () => (Vector4)target.color, v => target.color = new Color(v.x, v.y, v.z, v.w), endValue, duration, false);
        }

        private static Vector4 V(Vector3 v) => new Vector4(v.x, v.y, v.z, 0f);

        private static Vector3 V3(Vector4 v) => new Vector3(v.x, v.y, v.z);
    }
}
