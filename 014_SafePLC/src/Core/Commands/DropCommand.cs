/*
 * Drops dragged content onto the active sheet as an undoable step: library entries, browser items
 * such as logical elements and input terminals, and existing items moved by their thumb. A drop
 * comes either from a live drag or from a replayed script string that WriteCommnadToScript
 * produces in the form "DropCommand;Effects=Move;PositionX=..;PositionY=..;LibraryId=..".
 * CanExecute receives the raw drag event args, while OnExecute receives DragDropData, which
 * bundles those args with the drop position. OnExecute passes the args, or the script string, back
 * to CanExecute before it acts. SetDataToDrop stores a drop and TryToDrop runs it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Commands
{
	internal sealed class DropCommand : UndoBaseCommand
	{
		internal DropCommand()
			: base("IDS_Undo_Drop_Item")
		{
		}

		/// <summary>
		/// Pending drop stored by SetDataToDrop; TryToDrop clears it after one execution so the
		/// same drop never runs twice.
		/// </summary>
		private DragDropData _dataToDrop;

		public override bool CanExecute(object parameter)
		{
			// A locked document accepts no drop of any kind.
			if (MainVM == null || MainVM.DocVM == null || MainVM.DocVM.IsLocked)
				return false;

			SheetVM sheet = MainVM.DocVM.ActiveSchemeVM.ActiveSheetVM;
			if (sheet == null)
				return false;

			SchemeVM activeScheme = sheet.ParentAsScheme;
			if (activeScheme == null)
				return false;

			bool isValidDataPresent = false;
			bool isValidThumbDataPresent = false;
			var isFunctionalOrGroupsSheet = sheet.ParentAsScheme != null && (sheet.ParentAsScheme.SchemeType == SchemeTypeM.Functional || sheet.ParentAsScheme.SchemeType == SchemeTypeM.Groups);
			object draggedTreeData = null;
			object draggedThumbData = null;
			if (parameter is DragEventArgs)
			{
				//Real DragDrop event from dragging something in LORRITOR application - the standard 
				var dragArgs = (DragEventArgs)parameter;
				isValidDataPresent = dragArgs.Data.GetDataPresent(TreeDragDropHelper.DataFormatName);
				isValidThumbDataPresent = dragArgs.Data.GetDataPresent("ItemMoveThumbDragDrop");
				if (isValidDataPresent)
				{
					object treeObject = dragArgs.Data.GetData(TreeDragDropHelper.DataFormatName);
					if (treeObject is TreeDragDataObject)
					{
						draggedTreeData = (treeObject as TreeDragDataObject).DraggedData;
						// While SafePlcApi.isJALSANORTopologyLoaded is set, a library logical
						// device is refused here, even though IsLibaryObject would otherwise
						// accept it.
						if (SafePlcApi.isJALSANORTopologyLoaded && draggedTreeData is LibraryObjectVM && (draggedTreeData as LibraryObjectVM).LibObject is LibraryLogicalDevice)
						{
							return false;
						}
					}
				}

				if (isValidThumbDataPresent)
				{
					draggedThumbData = (dragArgs.Data.GetData("ItemMoveThumbDragDrop")) as DragDropPreview;
				}
			}
			else if (parameter is string)
			{
				//String with data from script playing
				string[] splittedCommandParams = ((string)parameter).Split(';');
				string effectsParam = null;
				string libraryIdParam = null;
				Point position = new Point();
				// Index 0 holds the command name and is skipped, and keys are matched by prefix.
				// For "DropCommand;Effects=Move;PositionX=10;PositionY=abc;LibraryId=L1" this
				// gives position (10,0) and library id "L1", because an unparsable coordinate
				// stays 0.
				for (int i = 1; i < splittedCommandParams.Length; i++)
				{
					if (splittedCommandParams[i].StartsWith("Effects="))
					{
						effectsParam = splittedCommandParams[i].Substring("Effects=".Length);
					}
					else if (splittedCommandParams[i].StartsWith("PositionX="))
					{
						string strVal = splittedCommandParams[i].Substring("PositionX=".Length);
						double val = 0;
						if (double.TryParse(strVal, out val))
						{
							position.X = val;
						}
					}
					else if (splittedCommandParams[i].StartsWith("PositionY="))
					{
						string strVal = splittedCommandParams[i].Substring("PositionY=".Length);
						double val = 0;
						if (double.TryParse(strVal, out val))
						{
							position.Y = val;
						}
					}
					if (splittedCommandParams[i].StartsWith("LibraryId="))
					{
						libraryIdParam = splittedCommandParams[i].Substring("LibraryId=".Length);
					}
				}
				// Only a Move with a library id can be replayed; every other script string is
				// rejected.
				if (!string.IsNullOrEmpty(effectsParam) && effectsParam == "Move" && !string.IsNullOrEmpty(libraryIdParam))
				{
					isValidDataPresent = true;
					draggedTreeData = MainVM.LibraryVM.GetLibraryObject(libraryIdParam);
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			if (isValidDataPresent)//Tree data check
			{
				if (draggedTreeData != null)
				{
					// A real library entry, meaning not a folder and with a LibObject, is accepted
					// on any scheme type.
					if (IsLibaryObject(draggedTreeData))
					{
						return true;
					}

					// Browser items need at least one item that accepts the sheet's owner; an
					// empty or unrecognised payload falls through to the thumb check.
					if ((activeScheme.SchemeType == SchemeTypeM.Functional) || (activeScheme.SchemeType == SchemeTypeM.Groups))
					{
						var draggedItems = GetDraggedBrowserItems(draggedTreeData);
						if (draggedItems != null && draggedItems.Any())
						{
							return (draggedItems.Any(draggedItem => draggedItem.CanDropToFunctionalSheet(sheet.Owner)));
						}
					}
					else if (activeScheme.SchemeType == SchemeTypeM.FastChannel)
					{
						var draggedItems = GetDraggedBrowserItems(draggedTreeData);
						if (draggedItems != null && draggedItems.Any())
						{
							return (draggedItems.Any(draggedItem => draggedItem.CanDropToFastChannelSheet(sheet.Owner)));
						}
					}
				}
			}
			if (isValidThumbDataPresent)//Thumb data check
			{
				if (draggedThumbData != null)
				{
					if (draggedThumbData is DragDropPreview)
					{
						// A thumb move is allowed only if a dragged item has a logical element
						// owned by the same owner as the active sheet, so items cannot move to
						// another owner this way.
						return (((DragDropPreview)draggedThumbData).SelectedViewModels.
							Where(obj => obj.LogicalElementVM != null && obj.LogicalElementVM.ParentSheetOwner == ActiveSheet.Owner).Any());
					}
				}
			}
			return false;
		}

		public void SetDataToDrop(DragDropData data)
		{
			_dataToDrop = data;
		}

		/// <summary>
		/// Runs the stored drop through Execute, which brings in the undo handling from
		/// UndoBaseCommand.
		/// </summary>
		public void TryToDrop()
		{
			if (_dataToDrop != null)
			{
				Execute(_dataToDrop);
				_dataToDrop = null;
			}
		}

		#region BaseCommand members
		protected override bool OnPreExecute(object parameter)
		{
			return base.OnPreExecute(parameter);
		}

		protected override bool OnExecute(object parameter)
		{
			DragDropEffects draggedEffects = DragDropEffects.None;
			object realCommandParameter = null;
			Point position = new Point();
			object draggedTreeData = null;
			object draggedThumbData = null;
			if (parameter is DragDropData)
			{
				// There is no reason to drop into non-existing sheet
				if (ActiveSheet.MyCanvas == null)
				{
					return false;
				}

				//Real DragDrop event from dragging something in LORRITOR application - the standard 
				var data = (DragDropData)parameter;
				var dragArgs = data.EventArgs;
				// The event args, not the DragDropData wrapper, are kept so that the CanExecute
				// check below sees the same type as it did during the drag.
				realCommandParameter = dragArgs;
				draggedEffects = dragArgs.Effects;
				position = data.Position;
				if (dragArgs.Data.GetDataPresent(TreeDragDropHelper.DataFormatName))
				{
					object treeObject = dragArgs.Data.GetData(TreeDragDropHelper.DataFormatName);
					if (treeObject is TreeDragDataObject)
					{
						draggedTreeData = (treeObject as TreeDragDataObject).DraggedData;
					}
				}

				if (dragArgs.Data.GetDataPresent("ItemMoveThumbDragDrop"))
				{
					draggedThumbData = (dragArgs.Data.GetData("ItemMoveThumbDragDrop")) as DragDropPreview;
				}
			}
			else if (parameter is string)
			{
				//String with data from script playing
				realCommandParameter = parameter;
				string[] splittedCommandParams = ((string)parameter).Split(';');
				string effectsParam = null;
				string libraryIdParam = null;
				for (int i = 1; i < splittedCommandParams.Length; i++)
				{
					if (splittedCommandParams[i].StartsWith("Effects="))
					{
						effectsParam = splittedCommandParams[i].Substring("Effects=".Length);
					}
					else if (splittedCommandParams[i].StartsWith("PositionX="))
					{
						string strVal = splittedCommandParams[i].Substring("PositionX=".Length);
						double val = 0;
						if (double.TryParse(strVal, out val))
						{
							position.X = val;
						}
					}
					else if (splittedCommandParams[i].StartsWith("PositionY="))
					{
						string strVal = splittedCommandParams[i].Substring("PositionY=".Length);
						double val = 0;
						if (double.TryParse(strVal, out val))
						{
							position.Y = val;
						}
					}
					if (splittedCommandParams[i].StartsWith("LibraryId="))
					{
						libraryIdParam = splittedCommandParams[i].Substring("LibraryId=".Length);
					}
				}
				if (!string.IsNullOrEmpty(effectsParam) && effectsParam == "Move" && !string.IsNullOrEmpty(libraryIdParam))
				{
					draggedEffects = DragDropEffects.Move;
					draggedTreeData = MainVM.LibraryVM.GetLibraryObject(libraryIdParam);
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}

			// Effects other than Move pass through without changes but still return true.
			if (draggedEffects == DragDropEffects.Move && CanExecute(realCommandParameter))
			{
				if (draggedTreeData != null)
				{
					// When tree data and thumb data are both present, the tree data wins.
					if (IsLibaryObject(draggedTreeData))
					{
						return LibraryItemDrop(draggedTreeData, position);
					}

					return BrowserItemDrop(draggedTreeData, position);
				}
				else if (draggedThumbData != null)
				{
					if (draggedThumbData is DragDropPreview)
					{
						var draggedVMs = ((DragDropPreview)draggedThumbData).SelectedViewModels.Where(obj => obj.LogicalElementVM != null && obj.LogicalElementVM.ParentSheetOwner == ActiveSheet.Owner).ToList();
						//Moving (for the distance of move) only visual controls with logical ones
						double minX = draggedVMs.Min(t => t.AbsLeft);
						double minY = draggedVMs.Min(t => t.AbsTop);
						var restruct = new ItemRestructure(ActiveSheet);
						restruct.MoveItems(draggedVMs, null, true, false, null, true);
						foreach (var draggedVM in draggedVMs)
						{
							draggedVM.IsHighlighted = false;
							double newPosX = position.X - ((DragDropPreview)draggedThumbData).MouseClickPosition.X + (draggedVM.AbsLeft - minX);
							double newPosY = position.Y - ((DragDropPreview)draggedThumbData).MouseClickPosition.Y + (draggedVM.AbsTop - minY);
							draggedVM.SetFinalPosition(new Point(newPosX, newPosY));
						}
					}
				}
			}
			return true;
		}

		protected override void OnPostExecute(object parameter, bool isAborted)
		{
			base.OnPostExecute(parameter, isAborted);
		}

		protected override void WriteCommnadToScript(object parameter)
		{
			// The script line is the type name followed by ";Key=Value" parts; the cast requires a
			// DragDropData parameter.
			string cmd = GetType().Name;
			var data = (DragDropData)parameter;
			var dragArgs = data.EventArgs;
			cmd += ";Effects=" + dragArgs.Effects.ToString();
			cmd += ";PositionX=" + data.Position.X.ToString();
			cmd += ";PositionY=" + data.Position.Y.ToString();
			if (dragArgs.Data.GetDataPresent(TreeDragDropHelper.DataFormatName))
			{
				object treeObject = dragArgs.Data.GetData(TreeDragDropHelper.DataFormatName);
				if (treeObject is TreeDragDataObject)
				{
					object draggedTreeData = (treeObject as TreeDragDataObject).DraggedData;
					if (IsLibaryObject(draggedTreeData))
					{
						var libItem = draggedTreeData as LibraryObjectVM;
						cmd += ";LibraryId=" + libItem.Id;
					}
					else if (draggedTreeData is IEnumerable<object>)
					{
						// Each browser item adds its own BrowserId part, using its ToString value.
						foreach (object browserItemVM in (IEnumerable<object>)draggedTreeData)
						{
							cmd += ";BrowserId=" + browserItemVM.ToString();
						}
					}
				}
			}
			if (dragArgs.Data.GetDataPresent("ItemMoveThumbDragDrop"))
			{
				cmd += ";Data=ItemMoveThumbDragDrop";
			}
			AddLineToScript(cmd);
		}


		private bool IsLibaryObject(object draggedObj)
		{
			var libObj = draggedObj as LibraryObjectVM;
			// Folders, and entries without a LibObject, are not droppable as library items.
			return ((libObj != null) && (libObj.LibObject != null) && !libObj.IsFolder);
		}
		private IEnumerable<IBrowserItemVM> GetDraggedBrowserItems(object draggedObj)
		{
			IEnumerable<IBrowserItemVM> retVal = null;

			// A single ObjectVM becomes a one-element array, and a collection is filtered to
			// non-folders lazily; any other payload gives null.
			if (draggedObj is ObjectVM)
			{
				retVal = new ObjectVM[] { (ObjectVM)draggedObj };
			}
			else if (draggedObj is IEnumerable<IBrowserItemVM>)
			{
				retVal = ((IEnumerable<IBrowserItemVM>)draggedObj).Where(item => !item.IsFolder);
			}

			return retVal;
		}

		private bool LibraryItemDrop(object draggedObj, Point position)
		{
			var libItem = draggedObj as LibraryObjectVM;
			IEnumerable<ObjectVM> dropped = ActiveSheet.DoLibraryDrop(libItem.Id, position, true);
			if (dropped != null && dropped.Any() && dropped.First() is VisualItemVM)
			{
				// If the first dropped object is a visual whose master device is a
				// LogicalDeviceVM, the resources of that device's slaves are reorganised using the
				// resources tied to its address.
				var ld = ((VisualItemVM)dropped.First()).LogicalElementVM.RootAsMasterDevice as LogicalDeviceVM;
				if (ld != null)
				{
					ld.ReorganizeResourcesOfSlaves(ld.GetResourcesTiedToLogDevAddr());
				}
			}
			// Succeeds when the library drop created at least one object.
			return dropped.Any();
		}

		#region BrowserItemDrop
		private bool BrowserItemDrop(object draggedObj, Point position)
		{
			IEnumerable<IBrowserItemVM> draggedItems = GetDraggedBrowserItems(draggedObj);
			bool draggedItemsAttached = false;

			if (draggedItems != null && draggedItems.Any())
			{
				Point refPosition = position;
				// Items that fail the owner check are skipped silently, and the rest are placed
				// one below another starting at the drop point.
				foreach (IBrowserItemVM draggedItem in draggedItems.Where(item => item.CanDropToFunctionalSheet(ActiveSheet.Owner)))
				{
					if (draggedItem is LogicalItemVM)
					{
						var visualElement = (VisualItemVM)((LogicalItemVM)draggedItem).GetVisualElementForSchemeType(SchemeTypeM.Functional);
						// With a fast-channel scheme active, the fast-channel visual replaces the
						// functional one.
						if (SafePlcApi.Current.MainVM.DocVM.IsActiveSchemeFastChannel)
						{
							visualElement = (VisualItemVM)((LogicalItemVM)draggedItem).GetVisualElementForSchemeType(SchemeTypeM.FastChannel);
						}
						// Visuals already on a sheet are left alone, so an item is never attached
						// twice.
						if ((visualElement != null) && (visualElement.ParentSheetVM == null))
						{
							// A failed attach ends the whole drop with false, and items attached
							// in earlier passes stay attached.
							if (!ActiveSheet.AttachChild(visualElement, true))
							{
								return false;
							}
							visualElement.SetFinalPosition(null);
							visualElement.ExpandBrowserToMe();
							visualElement.SetFinalPosition(refPosition);
							// Stacking works like this: for a drop at Y 50 and a first item 30
							// high, the next item goes to Y 80.
							refPosition.Y += visualElement.Height;
							visualElement.OnDropped();
							var doc = ActiveDocument;
							if (doc != null)
							{
								doc.UpdatePropertyGrid();
							}
							draggedItemsAttached = true;
						}
					}
					else if (draggedItem is VisualTerminalInVM)
					{
						var visVM = draggedItem as VisualTerminalInVM;
						if (visVM.LogicalTerminalInVM != null)
						{
							// An input terminal is matched by dropping its paired library output
							// terminal at the current position and connecting it.
							var partner = visVM.LogicalTerminalInVM.GetMyLibraryTerminalOutPair();
							if (partner != null)
							{
								var dropped = ActiveSheet.DoLibraryDrop(partner.Id, refPosition, true).OfType<VisualElementVM>();
								if (!dropped.Any())
								{
									return false;
								}
								// Only one created visual is connected, and its width is set to
								// match the input terminal; with several, nothing is connected and
								// the loop moves on.
								if (dropped.Count() == 1)
								{
									refPosition.Y += dropped.First().Height;
									if (dropped.First() is VisualTerminalOutVM)
									{
										visVM.LogicalTerminalInVM.AttachTerminalOutToMe((LogicalTerminalOutVM)((VisualTerminalOutVM)dropped.First()).LogicalElementVM);
										draggedItemsAttached = true;
										dropped.First().Width = visVM.Width;
									}
								}
							}
						}
					}
				}
			}
			// True only if at least one item was attached or connected.
			return draggedItemsAttached;
		}
		#endregion

		#endregion
	}
}
