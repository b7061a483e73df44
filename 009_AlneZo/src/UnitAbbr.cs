namespace AlneZo
{
    /// <summary>
    /// Unit of an axis as the scope takes it (ScopeControl.Einheit). steps are the device's raw
    /// values (factor 1); a configured axis brings its own unit code, counted from 1 as the
    /// scope's unit tables (mm, m, degr, rounds ...) are indexed.
    /// </summary>
    public enum UnitAbbr
    {
        steps = 0
    }
}
