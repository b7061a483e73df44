namespace SafePLC.MVVM.Model
{
    // Abstract baseclass of a rule for harmonization of the layout of a connection
    abstract class HarmonizerRule
    {
        // Applies this rule to the given connection
        public abstract bool Harmonize(SafePLC.MVVM.Model.ConnectionM connection);
    }
}
