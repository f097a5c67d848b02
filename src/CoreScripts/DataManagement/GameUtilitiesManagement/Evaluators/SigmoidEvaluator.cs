using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.Evaluators
{
    /// <summary>
    /// An S-curve from start to end: a normalized tunable sigmoid over the segment, whose
    /// curvature in (-1, 1) makes it steep in the middle when negative and flat there when
    /// positive. Values outside the segment give its ends.
    /// </summary>
    public class SigmoidEvaluator : IEvaluator
    {
        private readonly Vector2 _start;
        private readonly Vector2 _end;
        private readonly float _curvature;

        public SigmoidEvaluator(Vector2 start, Vector2 end, float curvature)
        {
            _start = start;
            _end = end;
            _curvature = curvature;
        }

        public float Evaluate(float value)
        {
            float x = 2f * Mathf.Clamp01((value - _start.x) / (_end.x - _start.x)) - 1f;
            float y = (x - _curvature * x) / (_curvature - 2f * _curvature * Mathf.Abs(x) + 1f);
            return Mathf.Lerp(_start.y, _end.y, (y + 1f) / 2f);
        }
    }
}
