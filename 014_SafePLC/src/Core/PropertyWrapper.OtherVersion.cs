/*
 * Exposes one named dynamic property of an ElementObjectVM: Value reads and writes through the
 * owner's indexer, while DynamicProperty returns whatever GetDynamicProperty gives for that name.
 */
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLCBase.Interfaces;

namespace SafePLC.Core
{
	internal class PropertyWrapper : IPropertyWrapper
	{
		private readonly ElementObjectVM _owner;
		private readonly string _propertyName;

		public object Value
		{
			get { return _owner[_propertyName]; }
			set { _owner[_propertyName] = value; }
		}

		public PropertyWrapper(ElementObjectVM elementVM, string propertyName)
		{
			_owner = elementVM;
			_propertyName = propertyName;
		}

		public object DynamicProperty
		{
			get { return _owner.GetDynamicProperty(_propertyName); }
		}
	}
}
