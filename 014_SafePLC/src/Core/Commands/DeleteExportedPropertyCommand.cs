/*
 * Removes an exported property reference from an element picked in the property grid, as an
 * undoable command. CanExecute and OnExecute decode the parameter through the same helper. The
 * grid is refreshed only when a reference was removed, and that outcome is also the command's
 * result.
 */
using System;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using Xceed.Wpf.Toolkit.PropertyGrid;



namespace SafePLC.Core.Commands
{
	/// <summary>
	/// Command for remove one exported property from obj and set it to be default.
	/// </summary>
	internal class DeleteExportedPropertyCommand : UndoBaseCommand
	{
		public DeleteExportedPropertyCommand()
			: base("IDS_Undo_Delete_Exported_Property")
		{ }
		public override bool CanExecute(object parameter)
		{
			ElementObjectVM propTarget;
			string key;
			return
				GetPropertyOwnerAndNameFromParam(parameter, out propTarget, out key) &&
				propTarget.HasPropertyReference(key) &&
				propTarget.CanChangeMyProperties &&
				base.CanExecute(parameter);
		}

		protected override bool OnExecute(object parameter)
		{
			ElementObjectVM propTarget;
			string key;
			if (!GetPropertyOwnerAndNameFromParam(parameter, out propTarget, out key))
				return false;

			bool removed = propTarget.RemovePropertyReference(key);
			if (removed)
			{
				//Refresh this property
				propTarget.RootDocument.UpdatePropertyGrid();
			}
			return removed;
		}

		private static bool GetPropertyOwnerAndNameFromParam(object parameter, out ElementObjectVM propTarget, out string propertyKey)
		{
			propertyKey = null;
			propTarget = null;
			// The parameter must be a tuple of the grid item, whose Instance is the element, and
			// the property key; anything else is rejected.
			var parameterTupl = parameter as Tuple<IPropertyGridItem, string>;
			if (parameterTupl == null)
				return false;

			propTarget = parameterTupl.Item1.Instance as ElementObjectVM;
			if (propTarget == null)
				return false;
			propertyKey = parameterTupl.Item2;
			// The key is rewritten in place to drop a unit part, and a key left empty afterwards
			// rejects the parameter.
			MVVM.Model.ElementObjectM.CheckForUnitAndRemoveUnitFromKey(ref propertyKey);
			if (string.IsNullOrEmpty(propertyKey))
				return false;
			return true;
		}
	}
}
