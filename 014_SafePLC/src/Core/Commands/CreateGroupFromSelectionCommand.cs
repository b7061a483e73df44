using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core;
using SafePLC.Core.Interfaces;

namespace SafePLC.Core.Commands
{
	internal class CreateGroupFromSelectionCommand : BaseSelCommand
	{
		#region constructor(s)
		internal CreateGroupFromSelectionCommand()
			: base("Create new group from selection")
		{
			SupportedSelections.Add(typeof(LogicalElementVM));
			SupportedSelections.Add(typeof(VisualTextItemVM));

			IgnorableSelections.Add(typeof(ConSegmentVM));
		}
		#endregion constructor(s)
		
		/// <summary>
		/// Moves the supported selected elements into a new group placed at the selection's centre
		/// and wires group interfaces for the connections that cross its border. The user is then
		/// told which elements stayed out.
		/// </summary>
		protected override bool OnExecute(object parameter)
		{
			const int indentCoefficient = 60;
			const int minSpaceBetweenInputInterfacesItems = 3;

			string errMessage = null;
			// The same errMessage is passed to every library lookup, so a later call can overwrite
			// an earlier message.
			LibraryObject tmpLibObjIn = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject("IDE_GroupInput", ref errMessage);
			LibraryObject tmpLibObjOut = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject("IDE_GroupOutput", ref errMessage);

			if (tmpLibObjIn == null || tmpLibObjOut == null)
				return false;

			// Get all selected element items that support new group creating.
			var selectedElements = SelSet.OfType<LogicalElementVM>().ToList();
			// A terminal input is moved only when it has no outputs or all of them are on one
			// sheet. Terminal outputs never move themselves but follow their input.
			var elementsForMoveInNewGroup = selectedElements.Where(logE =>
				// Is libEl supported to create group
				logE.VisualItemsVM.Any(visE => visE.LibraryDropSchemes == null ||
											   visE.LibraryDropSchemes.Contains(SchemeTypeM.Groups))
				//All group input's output should be in the group 
				&& (!(logE is LogicalTerminalInVM) ||
					!((LogicalTerminalInVM)logE).TerminalOutChildren.Any() || ((LogicalTerminalInVM)logE).AreAllMyTerminalOutsInTheSameSheet())
				// This element isn't a group output
				&& !(logE is LogicalTerminalOutVM));

			//All other selected elements should be moved out of the group
			var elementsOutOfNewGroup = selectedElements.Except(elementsForMoveInNewGroup);
			// First throws if a moved element has no visual on a functional, group or fast channel
			// scheme.
			var visItemsOnNewSheet = elementsForMoveInNewGroup.Select(logE =>
							logE.VisualItemsVM.First(visItem => 
									visItem.ParentSchemeVM != null && (visItem.ParentSchemeVM.SchemeType == SchemeTypeM.Functional || 
																		visItem.ParentSchemeVM.SchemeType == SchemeTypeM.Groups ||
																		visItem.ParentSchemeVM.SchemeType == SchemeTypeM.FastChannel)))
								.Cast<VisualCanvasItemVM>();
			
			// Concat with all selected texts (each can be moved)
			visItemsOnNewSheet = visItemsOnNewSheet.Concat(SelSet.OfType<VisualTextItemVM>());

			// Get output terminal visuals
			List<VisualItemVM> termOutsVisuals = new List<VisualItemVM>();

			// Output visuals of moved inputs are added so they land on the group sheet too.
			foreach (var termInVM in elementsForMoveInNewGroup.OfType<LogicalTerminalInVM>())
			{
				foreach (var termOut in termInVM.TerminalOutChildren)
				{
					termOutsVisuals.Add(termOut.VisualTerminalOut);
				}
			}
			
			if (termOutsVisuals.Any())
				visItemsOnNewSheet = visItemsOnNewSheet.Concat(termOutsVisuals);

			if (!visItemsOnNewSheet.Any())
			{
				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
					"IDS_Not_Selected_Items_To_New_Group",
					"IDS_Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			//Left
			var leftmost = visItemsOnNewSheet.Min(e => e.AbsLeft);
			//Top
			var topmost = visItemsOnNewSheet.Min(e => e.AbsTop);
			//Right
			var rightmost = visItemsOnNewSheet.Max(e => e.AbsLeft + e.Width);
			//Bottom
			var bottommost = visItemsOnNewSheet.Max(e => e.AbsTop + e.Height);
			//Center
			var stackCenterLeft = (leftmost + rightmost) / 2;
			// The centre is then shifted by half the default group size, so the centre of the
			// group, not its top left corner, lands there. For example, a 200 wide selection
			// starting at x 100 has its centre at 200, and with a width of 80 the drop point is
			// 160.
			var stackCenterTop = (topmost + bottommost) / 2;

			// Temporary group border dimensions
			double borderWidth = rightmost - leftmost;

			// Open a "New group" library object and get default dimensions.
			var libVI = SafePlcApi.Current.LibraryProvider.GetParsedLibraryObject("IDE_New_Group_Functional", ref errMessage) as LibraryVisualItem;
			if (libVI != null && libVI.ElementData != null)
			{
				var height = libVI.ElementData.Property("IDP_Height") as PropertyFloat;
				if (height != null)
				{
					stackCenterTop -= height.ValueDouble * .5;
				}
				var width = libVI.ElementData.Property("IDP_Width") as PropertyFloat;
				if (width != null)
				{
					stackCenterLeft -= width.ValueDouble * .5;
				}
			}
			// The parent sheet comes from the first item, so every moved item is assumed to share
			// that sheet.
			var parentSheet = visItemsOnNewSheet.First(visE => visE != null).ParentSheetVM;
			// Create new group
			var groupVI = parentSheet.DoLibraryDrop("IDE_New_Group",new Point(stackCenterLeft, stackCenterTop)).OfType<VisualGroupVM>().FirstOrDefault();
			if (groupVI== null || groupVI.LogicalGroupVM == null)
				return false;

			var groupEL = groupVI.LogicalGroupVM;

			//move selected element items in this new group
			foreach (var item in elementsForMoveInNewGroup)
			{
				// Outputs are detached and attached again after the move so they stay children of
				// the terminal input.
				item.ParentVM.DetachChild(item);

				// We need to save output children of the term in element.
				var termInVM = item as LogicalTerminalInVM;
				List<LogicalTerminalOutVM> termOutChildren = null;
				if (termInVM != null && termInVM.TerminalOutChildren.Any())
				{
					termOutChildren = new List<LogicalTerminalOutVM>();
					foreach (var termOut in termInVM.TerminalOutChildren.ToList())
					{
						termInVM.DetachChild(termOut);
						termOutChildren.Add(termOut);
					}
				}

				// A failure here returns while earlier elements are already moved and the group is
				// already created.
				var itemDetached = groupEL.AttachChild(item, false);
				if (!itemDetached)
					return false;

				// Attach children of this moved element to the new attached element.
				if (termOutChildren != null)
				{
					foreach (var termOutChild in termOutChildren)
					{
						item.AttachChild(termOutChild, false);
					}
				}
			}

			var groupSheet = groupEL.Sheet;
			
			// Dictionary for new created signals
			var newSignalsFromConDict = new Dictionary<VisualConnectorVM, VisualConnectorVM>();

			// Move all selected visual items
			var redrawer = new ItemRestructure(groupSheet);
			// Items are shifted 180 right (3 × 60) on the group sheet, leaving room for the input
			// interfaces.
			redrawer.MoveItems(visItemsOnNewSheet, new Point(indentCoefficient*3, 0),
				false, false, newSignalsFromConDict);

			// Argument for a group interface drawing on y-coordinate
			var iCgroupInDouble = borderWidth / indentCoefficient + minSpaceBetweenInputInterfacesItems + 2;

			// Group all new empty group interfaces by their coordinates and add them for drawing in odrer 
			// to get right connnector's exit side location relatively to the their screen coordinates.
			foreach (var pair in newSignalsFromConDict.OrderBy(pair =>
			{
				return pair.Key.ParentSheetVM == groupSheet ? pair.Key.AbsTop : pair.Value.AbsTop;
			}).ToList())
			{
				var outputSideConnector = pair.Key;
				var inputSideConnector = pair.Value;

				// Only the connector pairs that cross the group border get an interface.
				if (outputSideConnector.ParentSheetVM == groupSheet || inputSideConnector.ParentSheetVM == groupSheet)
				{
					var gpOutVM = outputSideConnector.ParentSheetVM == groupSheet ? outputSideConnector : inputSideConnector;
					// Get visual connector which isn't added to the group interface
					var itemOutSignal = outputSideConnector == gpOutVM ? inputSideConnector : outputSideConnector;

					// Create a new empty group interface
					var gpIntfVM = gpOutVM.IsInput ? 
						groupEL.AddGroupInterface(tmpLibObjIn, false, 0) : 
						groupEL.AddGroupInterface(tmpLibObjOut, false, (int)iCgroupInDouble);
					if (gpIntfVM != null)
					{
						gpIntfVM.GetVisualConnector().ConnectionType = gpOutVM.ConnectionType;
						gpIntfVM.GroupVisualConnector.ConnectionType = gpOutVM.ConnectionType;

						parentSheet.ConnectionManagerVM.CreateConnection(gpIntfVM.GroupVisualConnector, itemOutSignal);
						groupSheet.ConnectionManagerVM.CreateConnection(gpIntfVM.GetVisualConnector(), gpOutVM);
					}
				}
			}

			// Call onDrop handlers for all logical elements
			foreach (var elL in elementsForMoveInNewGroup)
			{
				elL.OnDropped();
			}

			// Make new group as selected
			groupVI.MakeSingleSelected();

			// Information about elements which weren't moved to new group
			if (elementsOutOfNewGroup.Any())
			{
				// Construct an information message
				var messageBuilder = new StringBuilder();
				messageBuilder.AppendLine(LocalizationMgr.GetString("IDS_Were_Not_Moved_To_New_Group"));
				messageBuilder.AppendLine();
				foreach (var element in elementsOutOfNewGroup)
				{
					messageBuilder.AppendLine(element.Name);
				}

				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
					messageBuilder.ToString(),
					"IDS_Info", MessageBoxButton.OK, MessageBoxImage.Information);
			}

			return true;
		}
	}
}
