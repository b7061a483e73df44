/*
 * Holds one scheme of a document and its sheets, which are its only supported child type, and
 * decides which sheets and the scheme itself are visible. The constructor picks the starting
 * active sheet from the model's stored ActiveSheetId. When a sheet turns active,
 * OnActiveSheetChanged deactivates its siblings, notifies the root document, writes the id back to
 * the model and sends an "ActiveSheetChanged" messenger notification.
 * OnActiveDeviceForSheetsChanged filters sheets by owner device according to the scheme type, then
 * moves activation to a visible sheet if needed. Adding, moving and loading children all refresh
 * sheet titles through the root document's LogicalTitleVM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;
using ModelConsts = SafePLC.MVVM.Model.ModelConstants;

namespace SafePLC.MVVM.ViewModel.Document
{
	// Схема
	internal class SchemeVM : ObjectVM, ISchemeVM
	{
		/// <summary>
		/// Static counter shared by every SchemeVM instance; each read of UniquePanelName advances
		/// it.
		/// </summary>
		private static int _panelIndex;

		public SchemeVM(Model.SchemeTypeM schemeType)
		: this(new Model.SchemeM(schemeType), null)
		{
		}

		public SchemeVM(Model.SchemeM scheme, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
			: base(scheme, modelToViewModelMap)
		{
			IsExpanded = true;

			SheetVM sheetVM = null;

			// The stored id may match no current sheet, so the first sheet serves as a fallback
			// below.
			if ((Model as Model.SchemeM).ActiveSheetId != null)
				sheetVM = ChildrenVMReadOnly.OfType<SheetVM>().FirstOrDefault(sh => (Model as Model.SchemeM).ActiveSheetId == sh.Id);

			if (sheetVM == null)
				sheetVM = ChildrenVMReadOnly.OfType<SheetVM>().FirstOrDefault();

			// With no sheets nothing is activated, and the scheme starts without an active sheet.
			if (ChildrenVMReadOnly.Any() && sheetVM != null)
				sheetVM.IsActive = true;
		}

		// Уникальное имя панели схемы. Используется для сохранения и восстановления положения панелей схем
		public string UniquePanelName
		{
			get
			{
				// Each read yields a new name and increments the counter. For example, a Network
				// scheme read while the counter is 3 gets "Network3" and leaves the counter at 4,
				// so a second read gives "Network4". A caller that needs a stable name must read
				// it once and keep it.
				return SchemeType.ToString() + _panelIndex++;
			}
		} 

		public bool IsVisible
		{
			get
			{
				DocumentVM parentDocument = RootDocument;

				// GlobalNetwork depends only on the document mode. Every other type first needs an
				// active master device. Network and FastChannel then ask that device. The
				// remaining types need at least one visible sheet.
				if (SchemeType == MVVM.Model.SchemeTypeM.GlobalNetwork)
					return parentDocument.IsGlobalNetworkMode;

				if (parentDocument.ActiveMasterDevice == null) return false;

				if (SchemeType == MVVM.Model.SchemeTypeM.Network)
					return parentDocument.ActiveMasterDevice.IsLocalNetworkSchemeEnabled();

				if (SchemeType == MVVM.Model.SchemeTypeM.FastChannel)
					return parentDocument.ActiveMasterDevice.IsFastChannelSchemeEnabled();

				if (!SheetsVM.Any(sheet => sheet.IsVisible))
					return false;

				return true;
			}
		}

		public virtual void OnActiveSheetChanged(SheetVM changedSheet)
		{
			// Only activation clears the siblings. A sheet that turns inactive does not cause
			// another sheet to be chosen.
			if (changedSheet.IsActive)
			{
				//No need to rise INotifyPropertyChanged events here, because changedSheet will automatically rise its notifications
				foreach (var sh in SheetsVM.Where(s=>s!=changedSheet))
				{
					sh.IsActive = false;
				}
			}


			var doc = RootDocument;
			if(doc != null)
				doc.OnActiveSheetChanged();

			// The model's ActiveSheetId changes only on activation, so deactivating a sheet leaves
			// the previously stored id in place.
			if (changedSheet.IsActive)
				(Model as Model.SchemeM).ActiveSheetId = changedSheet.Id;

			Messenger.Default.Send(new NotificationMessage("ActiveSheetChanged"));

			// Both names are raised because ActiveSheet is the interface view of ActiveSheetVM.
			RaisePropertyChanged("ActiveSheetVM");
			RaisePropertyChanged("ActiveSheet");
		}

		public SheetVM ActiveSheetVM
		{
			get
			{
				return SheetsVM.FirstOrDefault(s => s.IsActive);
			}
		}

		public ISheetVM ActiveSheet
		{
			get { return ActiveSheetVM; }
		}

		/// <summary>
		/// The sheet selected in the scheme: the active one; setting a sheet activates it.
		/// </summary>
		public virtual SheetVM SelectedItem
		{
			get { return ActiveSheetVM; }
			set
			{
				// A null value is ignored, so the active sheet can't be cleared through this
				// setter.
				if (value != null)
					value.IsActive = true;
			}
		}

		public override Type[] SupportedChildTypes	{ get { return new[] { typeof(SheetVM) }; } }
		public IEnumerable<SheetVM> SheetsVM		{ get { return ChildrenVMReadOnly.OfType<SheetVM>(); } }
		public Model.SchemeTypeM SchemeType			{ get { return (Model as Model.SchemeM).SchemeTypeM; } }
		public override ImageSource Icon				{ get { return Branding.Icon_Scheme_16; } }
		public override string DefaultNameIDS		{ get { return GetIdsNameByType(SchemeType); } }

		public override bool CanBeDeletedByUser		{ get { return false; } }

		/// <summary>
		/// Defaults to true and is plain storage with no change notification.
		/// </summary>
		private bool _isIncludedInPrintPreview = true;

		public bool IsIncludedInPrintPreview
		{
			get { return _isIncludedInPrintPreview; }
			set { _isIncludedInPrintPreview = value; }
		}


		public override void BringToView()
		{
			var doc = RootDocument;
			if (doc != null)
			{
				// The batch groups the fallback activation and the scheme switch into one undo
				// step. Nothing happens when the scheme has no root document.
				Undo.BeginCommandBatch(LocalizationMgr.GetStringFormat("IDS_Undo_Bring_To_View_Scheme", Name));
				// If no sheet is active, the first child becomes active before the document
				// switches to this scheme.
				if (ActiveSheetVM == null && ChildrenVMReadOnly.Any())
					(ChildrenVMReadOnly.ElementAt(0) as SheetVM).IsActive = true;
				doc.SetActiveScheme(this);
				Undo.EndCommandBatch();
			}
		}

		public override void OnChildRequestClose(ObjectVM child)
		{
			var sheetVM = child as SheetVM;
			// Only a closable sheet that is still a child of this scheme is detached; any other
			// request is dropped silently.
			if (sheetVM == null) return;
			if (!sheetVM.CanClose) return;
			if (!ChildrenVMReadOnly.Contains(sheetVM)) return;

			Undo.BeginCommandBatch(LocalizationMgr.GetStringFormat("IDS_Undo_Close_Sheet", child.Name));
			DetachChild(child);
			Undo.EndCommandBatch();
		}

		protected override void OnChildDetached(ObjectVM detachedChild)
		{
			if (ActiveSheetVM == detachedChild)
			{	
				// A named undo command is recorded before activation moves to a neighbour sheet.
				Undo.NewUndoCommand("IDS_Undo_Change_Active_Sheet");
				// Worked example with count 3: index 2, the last position, activates the sheet at
				// 1, and index 0 or 1 activates the one after it. When the index is 0 and is also
				// the last position, as with a single sheet, neither branch applies and no sheet
				// is activated.
				var index = GetIndexOfChild(ActiveSheetVM);
				if (index > 0 && index == ChildrenVMReadOnly.Count() - 1)	 
					(ChildrenVMReadOnly.ElementAt(index - 1) as SheetVM).IsActive = true;
				else if (index < ChildrenVMReadOnly.Count() - 1)
					(ChildrenVMReadOnly.ElementAt(index + 1) as SheetVM).IsActive = true;
			}
		}
		
		public void OnGlobalNetworkModeChanged()
		{
			RaisePropertyChanged("IsVisible");
		}

		public void OnNetworkModeChanged()
		{
			RaisePropertyChanged("IsVisible");
		}

		public void OnSheetVisibilityChanged()
		{
			RaisePropertyChanged("IsVisible");
		}

		public void OnActiveDeviceForSheetsChanged(LogicalDeviceVM activeMasterDev, LogicalDeviceVM activeComplexDev)
		{
			// Collects the sheets that should be visible for the given devices, then applies
			// visibility to all sheets.
			var sheetsToBeActivated = new List<SheetVM>();

			// Global network sheets are always all shown.
			if (SchemeType == MVVM.Model.SchemeTypeM.GlobalNetwork)
			{
				foreach (var sheet in SheetsVM)
					sheetsToBeActivated.Add(sheet);
			}
			else if (SchemeType == MVVM.Model.SchemeTypeM.Network)
			{
				// Without an active master device, no Network sheet is kept, so all of them get
				// hidden.
				if (activeMasterDev != null)
				{
					foreach (var sheet in SheetsVM)
					{
						if (sheet.Owner == null || sheet.Owner == activeMasterDev)
							sheetsToBeActivated.Add(sheet);
					}
				}
			}
			else if (SchemeType == MVVM.Model.SchemeTypeM.FastChannel)
			{
				foreach (var sheet in SheetsVM) 
				{
					// There is no master check here. With a null master only ownerless sheets
					// pass, because an ownerless sheet already matches the first test.
					if (sheet.Owner == null || sheet.Owner == activeMasterDev)
						sheetsToBeActivated.Add(sheet);
				}
			}
			else
			{		 
				if (activeMasterDev != null)
				{
					// The complex device takes priority over the master. Each owned sheet is
					// matched against its owner's parent master-or-complex device.
					var tldev = (activeComplexDev != null ? activeComplexDev : activeMasterDev);
					foreach (var sheet in SheetsVM)
					{
						if (sheet.Owner == null || sheet.Owner.GetParentMasterOrComplexDevice() == tldev)
							sheetsToBeActivated.Add(sheet);
					}
				}
			}

			// Selected sheets are shown in a first pass, and all other sheets are hidden in a
			// second pass.
			foreach (var sheet in SheetsVM)
			{
				if (sheetsToBeActivated.Contains(sheet))
				{
					sheet.IsVisible = true;
				}
			}

			foreach (var sheet in SheetsVM)
			{
				if (sheetsToBeActivated.Contains(sheet) == false)
				{
					sheet.IsVisible = false;
				}
			}

			// When no sheet is active or the active one is now hidden, the first visible sheet is
			// activated. If none is visible, the current state is left unchanged.
			if (ActiveSheetVM == null || (ActiveSheetVM != null && !ActiveSheetVM.IsVisible))
			{
				var sh = ChildrenVMReadOnly.OfType<SheetVM>().FirstOrDefault(sheet => sheet.IsVisible);
				if (sh != null)
					sh.IsActive = true;
			}

			RaisePropertyChanged("IsVisible");
		}

		public void UpdateVisibility()
		{
			RaisePropertyChanged("IsVisible");
		}

		protected override void OnChildrenChanged(System.Collections.Specialized.NotifyCollectionChangedAction action, IEnumerable<ObjectVM> oldItems, IEnumerable<ObjectVM> newItems)
		{
			base.OnChildrenChanged(action, oldItems, newItems);

			// Sheet name properties are re-raised for every sheet, because the change in children
			// can affect all of them.
			RaisePropertyChanged("IsVisible");
			foreach(var sheet in SheetsVM)
			{
				sheet.RaiseAllNamesProperties();
			}

			var doc = RootDocument;
			if (doc != null && doc.LogicalTitleVM != null)
			{
				// Only on Add do the new sheets receive the title visuals. Afterwards every
				// sheet's title is refreshed, not only the new ones.
				if (action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
					doc.LogicalTitleVM.InsertVisualsIntoSheets(doc, newItems.OfType<SheetVM>());

				foreach(var sheet in ChildrenVMReadOnly.OfType<SheetVM>())
				{
					sheet.RefreshVisualTitle(null);
				}
			}
		}

		protected override void OnChildrenMoved(IEnumerable<ObjectVM> newItems)
		{
			base.OnChildrenMoved(newItems);

			// A reorder refreshes every sheet's title, but it does not raise IsVisible.
			foreach (var sheet in ChildrenVMReadOnly.OfType<SheetVM>())
			{
				sheet.RefreshVisualTitle(null);
			}
		}

		public override void OnLoaded()
		{
			base.OnLoaded();
			var doc = RootDocument;
			// Titles are refreshed only when the root document has a LogicalTitleVM; without one,
			// loading skips this step.
			if (doc != null && doc.LogicalTitleVM != null)
			{
				foreach (var sheet in ChildrenVMReadOnly.OfType<SheetVM>())
				{
					sheet.RefreshVisualTitle(null);
				}
			}
		}

		public SheetVM AddSheet(ISheetOwnerVM owner)
		{
			// Only a LogicalDeviceVM owner is accepted. Any other owner, or null, returns null and
			// attaches nothing.
			if (owner == null || !(owner is LogicalDeviceVM)) return null;
			var sheet = new SheetVM { Owner = owner };
			AttachChild(sheet, false);
			return sheet;
		}

		/// <summary>
		/// Maps a scheme type to its localization key. An unmatched type returns a literal text
		/// that is not a key.
		/// </summary>
		public static string GetIdsNameByType(Model.SchemeTypeM type)
		{
			switch (type)
			{
				case MVVM.Model.SchemeTypeM.GlobalNetwork:
					return "IDS_Global_Network_Scheme";
				case MVVM.Model.SchemeTypeM.Functional:
					return "IDS_Functional_Scheme";
				case MVVM.Model.SchemeTypeM.Terminal:
					return "IDS_Terminal_Scheme";
				case MVVM.Model.SchemeTypeM.Network:
					return "IDS_Network_Scheme";
				case MVVM.Model.SchemeTypeM.FastChannel:
					return "IDS_FastChannel_Scheme";
				case MVVM.Model.SchemeTypeM.Wiring:
					return "IDS_Wiring_Scheme";
				case MVVM.Model.SchemeTypeM.Groups:
					return "IDS_Groups";
				case MVVM.Model.SchemeTypeM.SDBusGroups:
					return "IDS_SD_Bus_Groups_Scheme";
				default:
					return "Unknown scheme name!";
			}
		}
	}
}
