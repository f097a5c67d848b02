namespace CoreScripts.DataManagement.GameUtilitiesManagement.Evaluators
{
    /// <summary>
    /// A curve that maps a value to a weight.
    /// </summary>
    public interface IEvaluator
    {
        float Evaluate(float value);
    }
}
