/*
 * Exposes a numeric property's minimum and maximum bounds as editable strings.
 */
namespace SafePLC.MVVM.Model.Document.Properties
{
    public interface INumericPropertyInput
    {
        string MinInput { get; set; }
        string MaxInput { get; set; }
    }
}
