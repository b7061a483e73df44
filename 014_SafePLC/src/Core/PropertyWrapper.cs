namespace SafePLC.Core
{
	using SafePLC.MVVM.ViewModel.Document.Base;
	using SafePLCBase.Interfaces;

	/// <summary>
	/// Represents the property wrapper for MyApplicationBase
	/// </summary>
	internal class PropertyWrapper : IPropertyWrapper
	{
		/// <summary>
		/// The wrapper keeps no value of its own. Every read and write goes through the owner's
		/// indexer under this name.
		/// </summary>
		private readonly ElementObjectVM _owner;
		private readonly string _propertyName;

		/// <summary>
		/// Gets or sets the value of this dynamic property. (proxy for the owner dynamic properties)
		/// </summary>
		public object Value
		{
			// Each access reads the owner's current value again, so the wrapper never returns an
			// out-of-date copy.
			get { return _owner[_propertyName]; }
			set { _owner[_propertyName] = value; }
		}

		/// <summary>
		/// Constructor initializes settings
		/// </summary>
		/// <param name="elementVM">an element owner</param>
		/// <param name="propertyName">a name of the dynamic property</param>
		public PropertyWrapper(ElementObjectVM elementVM, string propertyName)
		{
			_owner = elementVM;
			_propertyName = propertyName;
		}

		/// <summary>
		/// Gets the dynamic property of owner.
		/// </summary>
		public object DynamicProperty
		{
			get { return _owner.GetDynamicProperty(_propertyName); }
		}
	}
}
