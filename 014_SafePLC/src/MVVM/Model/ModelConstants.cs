namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Constants of the model. SchemeVM names it (as ModelConsts) and reads none yet.
    /// </summary>
    internal static class ModelConstants
    {
    }
}
