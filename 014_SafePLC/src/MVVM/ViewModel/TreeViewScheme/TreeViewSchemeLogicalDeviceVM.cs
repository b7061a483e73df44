/*
 * Wraps a logical device view model so that it shows a name supplied by the caller, and adds an
 * empty overridable hook for tree view item changes.
 */
using System.Collections.Generic;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.ViewModel.TreeViewScheme {
	class TreeViewSchemeLogicalDeviceVM: LogicalDeviceVM {
		private readonly string _name;
		/// <summary>
		/// The name comes from the constructor argument, not from the model, and has no setter.
		/// </summary>
		public override string Name { get { return _name; } }

		public TreeViewSchemeLogicalDeviceVM(LogicalDeviceM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview, string name) : base(model, modelToViewModelMap, isPreview) {
			_name = name;
		}

		public virtual void OnTreeViewItemsChanged(IEnumerable<object> changedItems) {
		}
	}

}
