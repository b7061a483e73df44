/*
 * Lets a numeric property reset its minimum and maximum bounds separately.
 */
namespace SafePLC.MVVM.Model.Document.Properties
{
    public interface INumericPropertyResettable
    {
        void ResetMinValue();
        void ResetMaxValue();
    }
}
