using System;

namespace SafePLC.Core.Observers
{
	/// <summary>
	/// Can be nested: each instance adds one to a shared static count, and the filter stays off
	/// until every instance is disposed.
	/// </summary>
	internal class DisablePropertyObserverFilter : IDisposable
	{
		private static int _disableCount;

		/// <summary>
		/// Instantiates a new instance of the <see cref="DisablePropertyObserverFilter"/> class, causing the observers filter to be disabled until this object is disposed.
		/// </summary>
		public DisablePropertyObserverFilter()
		{
			++_disableCount;
		}

		public static bool IsActive
		{
			get { return _disableCount != 0; }
		}

		#region IDisposable Members

		public void Dispose()
		{
			--_disableCount;
		}

		#endregion
	}
}
