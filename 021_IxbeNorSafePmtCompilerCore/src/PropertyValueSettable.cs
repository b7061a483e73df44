/*
 * Makes the type-checked internal setter of PropertyValue publicly callable.
 */
namespace IxbeNor.SafePmt.Compiler.Core
{
    public class PropertyValueSettable : PropertyValue
    {
        public void SetValue<T>(T value)
        {
            SetReadonlyValue(value);
        }
    }
}
