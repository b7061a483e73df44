using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.View;
using SafePLC.MVVM.View.Canvas;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.Document.Base;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace SafePLC.MVVM.ViewModel.Document
{
	/// <summary>
	/// A <see cref="SheetVM"/> specifies a canvas for visual items and is used as VM for View <see cref="SheetV"/>.
	/// </summary>
	internal class SheetVM : ObjectVM, ISheetVM, IDroppableBrowserItem
	{
		#region Fields

		private ICanvas _myCanvasV;
		// Collection from which UI can get the items.
		private readonly CompositeCollection _canvasCollectionVM = new CompositeCollection();
		private SelectionBox _selectionBox;
		private ISheetOwnerVM _owner ;
		private Point _cursorPos;
		private List<ISelectionObj> _highlightSet = new List<ISelectionObj>();
		private bool _isActive;
		private bool _isVisible = true;
		#endregion 

		#region Construction, Initialization & Loading

		/// <summary>
		/// Initializes a new instance of the <see cref="SheetVM" /> class.
		/// </summary>
		public SheetVM()
			: this(new SheetM(), null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SheetVM"/> class.
		/// </summary>
		/// <param name="sheet">The model with the data for the VM (the original part of a <see cref="T:SafePLC.Core.UndoFw.ICloneableObj" />).</param>
		/// <param name="modelToViewModelMap">A map giving a lookup for the corresponding view models for models. Can be null, which means that none are available.</param>
		public SheetVM(SheetM sheet, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap) 
			: base(sheet, modelToViewModelMap, false)
		{
			IsRenamingAllowed = true;

			// Create collection for UI with the composite collection.
			CanvasCollectionVM.Add(new CollectionContainer { Collection = ChildrenVMReadOnly });

			// A sheet always has one connection manager. One is created only when the given
			// children do not already provide one.
			if (ConnectionManagerVM == null)
			{
				ConnectionManagerVM connectionMgrVM =
					new ConnectionManagerVM(new ConnectionManagerM(), modelToViewModelMap);
				AttachChild(connectionMgrVM, false, null, false);
			}

			// At this point the owner is resolved only from the map. ResolveViewModelReferences
			// sets it again later through the undo-recording Owner setter.
			if ((modelToViewModelMap != null) && (sheet.Owner != null) && modelToViewModelMap.ContainsKey(sheet.Owner))
			{
				ISheetOwnerVM ownerVM = modelToViewModelMap[sheet.Owner] as ISheetOwnerVM;
				if (ownerVM != null)
				{
					_owner = ownerVM;
				}
			}
		}


		#endregion

		#region Properties

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}

			set
			{
				// Do only if the value changed.
				if (_isVisible == value)
				{
					return;
				}

				// Visibility changes are recorded for undo, and the parent scheme is told so that
				// it can update its list of visible sheets.
				Undo.OnChangingField(this, "_isVisible", _isVisible, value, true);
				_isVisible = value;

				SchemeVM parentScheme = this.ParentAsScheme;
				if (parentScheme != null)
				{
					parentScheme.OnSheetVisibilityChanged();
				}

				RaisePropertyChanged("IsVisible");
			}
		}

		public bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				// Do only if the value changed.
				if (_isActive == value)
				{
					return;
				}

				// Opens a new undo step only when the top of the stack is not already an
				// active-scheme or active-sheet change. Switching scheme and sheet together
				// therefore undoes as one step, and repeated sheet switches fold into the step
				// already on top. When the stack is empty, no new command is opened here.
				if ((UndoRoot.Current.UndoStackTop != null) &&
					(UndoRoot.Current.UndoStackTop.Description != "IDS_Undo_Change_Active_Scheme") &&
					(UndoRoot.Current.UndoStackTop.Description != "IDS_Undo_Change_Active_Sheet"))
				{
					Undo.NewUndoCommand("IDS_Undo_Change_Active_Sheet");
				}

				// Report field will change for undo/redo stuff
				Undo.OnChangingField(this, "_isActive", _isActive, value);
				_isActive = value;

				RaisePropertyChanged("IsActive");

				SchemeVM parentScheme = this.ParentAsScheme;
				if (parentScheme != null)
				{
					parentScheme.OnActiveSheetChanged(this);
				}
			}
		}

		/// <summary>
		/// Gets or sets a reference to the interface of my matching canvas view.
		/// </summary>
		/// <value>
		/// My canvas.
		/// </value>
		public ICanvas MyCanvas
		{
			get
			{
				return _myCanvasV;
			}

			set
			{
				_myCanvasV = value;
				RaisePropertyChanged("MyCanvas");
			}
		}

		/// <summary>
		/// Gets a composite collection for all canvas visuals, used to show this sheet's visuals in a view.
		/// </summary>
		/// <value>
		/// The canvas collection VM for UI.
		/// </value>
		public CompositeCollection CanvasCollectionVM
		{
			get
			{
				return _canvasCollectionVM;
			}
		}

		/// <summary>
		/// Gets or sets the owner - a group or device for which this sheet was created automatically.
		/// </summary>
		/// <value>
		/// The owner.
		/// </value>
		public ISheetOwnerVM Owner
		{
			get
			{
				return _owner ;
			}

			set
			{
				if (_owner == value)
				{
					return;
				}

				Undo.OnChangingField(this, "_owner", _owner, value, true, true);
				_owner = value;

				// The model's owner is kept in step with the VM owner. Read-only state and all
				// name properties depend on the owner, so their change notifications are raised
				// here as well.
				if (value == null)
				{
					this.ModelAsSheetM.Owner = null;
				}
				else
				{
					this.ModelAsSheetM.Owner = value.Model;
				}

				RaisePropertyChanged("Owner");
				RaisePropertyChanged("IsReadOnly");
				this.RaiseAllNamesProperties();
			}
		}

		/// <summary>
		/// Gets or sets the initial scroll center of the first added visual canvas item.
		/// Can be reset during "Bring To View" of a VisualItem - so may be null.
		/// </summary>
		/// <value>
		/// The initial scroll center.
		/// </value>
		public Vector? InitialScrollCenter { get; set; }

		/// <summary>
		/// Gets or sets a value indicating if need refreshing of visual items. 
		/// </summary>
		/// <value>
		///   <c>true</c> if need refreshing of visual items; otherwise, <c>false</c>.
		/// </value>
		public bool NeedsRefreshingOfVisualItems { get; set; }
		#endregion Properties

		#region Properties from base
		/// <summary>
		/// Gets the types of objects allowed to be added to my children collection.
		/// </summary>
		/// <value>
		/// The supported child types.
		/// </value>
		public override Type[] SupportedChildTypes
		{
			get
			{
				return new Type[] { typeof(ConnectionManagerVM), typeof(VisualCanvasItemVM) };
			}
		}
		#endregion

		#region Properties of ISheetVM

		public SelectionBox SelectionBox
		{
			get
			{
				return _selectionBox ?? (_selectionBox = new SelectionBox(this));
			}
		}

		/// <summary>
		/// Gets the model as sheet m.
		/// </summary>
		/// <value>
		/// The model as sheet m.
		/// </value>
		public SheetM ModelAsSheetM
		{
			get
			{
				return this.Model as SheetM;
			}
		}

		/// <summary>
		/// Gets the parent chain to the scheme VM.
		/// </summary>
		/// <value>
		/// The parent as scheme.
		/// </value>
		public SchemeVM ParentAsScheme 
		{
			get
			{
				return this.ParentVM as SchemeVM;
			}
		}

		public ConnectionManagerVM ConnectionManagerVM
		{
			get
			{
				return this.ChildrenVMReadOnly.OfType<ConnectionManagerVM>().FirstOrDefault();
			}
		}

		public override string Name
		{
			get
			{
				if (!this.HasDefaultName)
				{
					return this.UserName;
				}

				// Special handling for selected scheme types.
				if (this.SchemeType == SchemeTypeM.Wiring)
				{
					// Use name of first LD device as name.
					VisualItemVM deviceVM = this.GetAllDescendantsAs<VisualItemVM>().FirstOrDefault(obj => obj.IsDevice);
					if (deviceVM == null)
					{
						// Use name of first peripheral as name.
						var periphVM = this.GetAllDescendantsAs<VisualItemVM>().FirstOrDefault(obj => obj.IsPeripheral && (obj.PrimaryConnectedDevice != null));
						if (periphVM != null)
						{
							deviceVM = periphVM.PrimaryConnectedDevice;
						}
					}

					SchemeVM parentScheme = this.ParentAsScheme;
					if ((parentScheme != null) && (this.Owner != null))
					{
						string deviceName = deviceVM != null ? deviceVM.Name : this.Owner.Name;
						// The number shown is the 1-based position among the scheme's sheets that
						// have the same owner. For example, the second sheet of an owner shows "
						// 2". Reordering sheets therefore renames default-named sheets.
						List<SheetVM> sheets = parentScheme.SheetsVM.Where(s => s.Owner == this.Owner).ToList();
						return deviceName + " - " + LocalizationMgr.GetString(this.DefaultNameIDS, true) + " " + (sheets.IndexOf(this) + 1);
					}
				}

				if (this.Owner != null)
				{
					// Group sheets carry no number, since a group has only one sheet.
					if (this.Owner is LogicalGroupVM || this.Owner is LogicalSDBusGroupVM)
					{
						return this.Owner.Name + " - " + LocalizationMgr.GetString(this.DefaultNameIDS, true);
					}

					SchemeVM parentScheme = this.ParentAsScheme;
					if (parentScheme != null)
					{
						List<SheetVM> sheets = parentScheme.SheetsVM.Where(s => s.Owner == this.Owner).ToList();
						return this.Owner.Name + " - " + LocalizationMgr.GetString(this.DefaultNameIDS, true) + " " + (sheets.IndexOf(this) + 1);
					}
				}
				else if (this.SchemeType == SchemeTypeM.GlobalNetwork)
				{
					return LocalizationMgr.GetString("IDS_Global_Network_Sheet");
				}

				return base.Name;
			}
		}

		/// <summary>
		/// Gets the type of my scheme.
		/// </summary>
		/// <value>
		/// The type of my scheme.
		/// </value>
		public SchemeTypeM SchemeType
		{
			get
			{
				if (ParentAsScheme == null)
				{
					return SchemeTypeM.NotDefined;
				}

				return ParentAsScheme.SchemeType;
			}
		}

		/// <summary>
		/// Get the icon for my VM's node in the browser.
		/// </summary>
		/// <value>
		/// The icon.
		/// </value>
		public override ImageSource Icon
		{
			get { return Branding.Icon_Sheet_16; }
		}

		/// <summary>
		/// Gets the default name string identifier.
		/// </summary>
		/// <value>
		/// The default name IDS.
		/// </value>
		public override string DefaultNameIDS
		{
			get { return "IDS_Sheet"; }
		}

		/// <summary>
		/// Gets a value indicating whether I can be deleted by the user directly.
		/// </summary>
		/// <value>
		///   <c>true</c> if I can be deleted; otherwise, <c>false</c>.
		/// </value>
		public override bool CanBeDeletedByUser
		{
			get
			{
				// Group sheets must never be deleted as long as the group itself is not deleted
				if ((this.Owner is LogicalGroupVM) || (this.Owner is LogicalSDBusGroupVM))
				{
					return false;
				}

				SchemeVM scheme = this.ParentAsScheme;
				if ((scheme != null) && (scheme.SchemeType == SchemeTypeM.GlobalNetwork))
				{
					return false;
				}

				LogicalDeviceVM logDevice = this.Owner as LogicalDeviceVM;
				if (logDevice != null)
				{
					if (logDevice.IsDummyDevice)
					{
						return false;
					}

					// NOT possible to delete sheet for selected devise with existing logical element (e.g. light sensor in slave device library)
					// NOT possible to delete sheet for master device and peripherals even empty (pictures on sheet did not matter)
					if (this.ChildrenVMReadOnly
						.OfType<VisualItemVM>()
						.Any(visualItem => visualItem.LogicalElementVM is LogicalDeviceVM))
					{
						return false;
					}

					// NOT possible to delete the last (i.e. first) sheet for master devices
					if ((this.SchemeType == SchemeTypeM.Functional) || (this.SchemeType == SchemeTypeM.FastChannel))
					{
						if (this.ParentAsScheme != null)
						{
							if (this.ParentAsScheme.SheetsVM.Count() == 1)
							{
								return false;
							}
						}
					}
				}

				return base.CanBeDeletedByUser;
			}
		}

		/// <summary>
		/// Gets a value indicating whether can be locked from group VM. Closing makes sense only for a group sheet.
		/// </summary>
		/// <value>
		/// <c>true</c> if can this group be closed; otherwise, <c>false</c>.
		/// </value>
		public virtual bool CanClose
		{
			get
			{
				return this.Owner is LogicalGroupVM;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this VM can change the read settings.
		/// </summary>
		/// <value>
		///   <c>true</c> if this VM can change the read settings; otherwise, <c>false</c>.
		/// </value>
		public override bool IsCanReadMutable
		{
			get
			{
				// A non-null owner is assumed to be a LogicalElementVM. Any other ISheetOwnerVM
				// would throw here.
				return _owner == null ? base.IsCanReadMutable : (_owner as LogicalElementVM).CanRead;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this VM can change the write settings.
		/// </summary>
		/// <value>
		///   <c>true</c> if this VM can change the write settings; otherwise, <c>false</c>.
		/// </value>
		public override bool IsCanWriteMutable
		{
			get
			{
				// A sheet can be written only if it can be read, and linked only if it can be
				// written.
				return (_owner == null ? base.IsCanWriteMutable : (_owner as LogicalElementVM).CanWrite) && this.CanRead;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this VM can change the link settings.
		/// </summary>
		/// <value>
		///   <c>true</c> if this VM can change the link settings; otherwise, <c>false</c>.
		/// </value>
		public override bool IsCanLinkMutable
		{
			get
			{
				return (_owner == null ? base.IsCanLinkMutable : (_owner as LogicalElementVM).CanLink) && this.CanWrite;
			}
		}

		/// <summary>
		/// Gets a value which indicates if my subtree offers an easy way of selecting/unselecting all its items.
		/// </summary>
		/// <value>
		///   <c>true</c> if my subtree is selection friendly; otherwise, <c>false</c>.
		/// </value>
		public override bool IsDocSelSetFriendly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets a list of all device marklog highlighted SelectionVMObjs.
		/// </summary>
		/// <value>
		/// The highlight set.
		/// </value>
		public ReadOnlyCollection<ISelectionObj> HighlightSet
		{
			get
			{
				return _highlightSet.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets a list of selected VisualElements - will include all logical elements which have a corresponding visual element in me.
		/// </summary>
		/// <value>
		/// The selected visual elements.
		/// </value>
		public List<VisualElementVM> SelectedVisualElements
		{
			get
			{
				List<VisualElementVM> elements = RootDocument.SelectionSet.OfType<VisualElementVM>().ToList();
				foreach (var visSelObj in RootDocument.SelectionSet.OfType<LogicalElementVM>())
				{
					var visualElement = visSelObj.GetVisualElementInSheet(this);
					if ((visualElement != null) && (visualElement.ParentSheetVM == this) && !elements.Contains(visualElement))
					{
						elements.Add(visualElement);
					}
				}

				return elements;
			}
		}

		/// <summary>
		/// Gets or sets the zoom level.
		/// </summary>
		/// <value>
		/// The zoom.
		/// </value>
		public double Zoom
		{
			get
			{
				return ModelAsSheetM.Zoom;
			}

			set
			{
				ModelAsSheetM.Zoom = value;
				RaisePropertyChanged("Zoom");
			}
		}

		public double ScrollX
		{
			get
			{
				return ModelAsSheetM.ScrollX;
			}

			set
			{
				ModelAsSheetM.ScrollX = value;
				RaisePropertyChanged("ScrollX");
			}
		}

		public double ScrollY
		{
			get
			{
				return ModelAsSheetM.ScrollY;
			}

			set
			{
				ModelAsSheetM.ScrollY = value;
				RaisePropertyChanged("ScrollY");
			}
		}

		/// <summary>
		/// Returns a value indicating if I am a visual item.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is visual object; otherwise, <c>false</c>.
		/// </value>
		public override bool IsVisualObject
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets the cursor position (in canvas coordinates).
		/// </summary>
		/// <value>
		/// The cursor position.
		/// </value>
		public Point CursorPos
		{
			get
			{
				return _cursorPos;
			}

			set
			{
				_cursorPos = value;
				RaisePropertyChanged("CursorPos");
			}
		}
		#endregion

		#region Overrides of ObjectVM

		/// <summary>
		/// Gets a value indicating whether the given user has the right to read my VM.
		/// </summary>
		/// <param name="user">The user we are interested in.</param>
		/// <returns>
		///   <c>true</c> if the specified user has the right to read my VM; otherwise, <c>false</c>.
		/// </returns>
		public override bool GetCanRead(User user)
		{
			return this.Owner == null ? base.GetCanRead(user) : 
				((this.Owner as LogicalElementVM).CanRead && base.GetCanRead(user));
		}

		/// <summary>
		/// Gets a value indicating whether the given user has the right to write my VM.
		/// </summary>
		/// <param name="user">The user we are interested in.</param>
		/// <returns>
		///   <c>true</c> if the specified user has the right to write my VM; otherwise, <c>false</c>.
		/// </returns>
		public override bool GetCanWrite(User user)
		{
			// The owner's rights limit the sheet's rights. A locked owner also blocks writing to
			// this sheet.
			bool retVal = (this.Owner == null ? base.GetCanWrite(user) : 
				((this.Owner as LogicalElementVM).CanWrite && base.GetCanWrite(user)));
			var lockableOwner = this.Owner as ILockableObjectVM;
			if (lockableOwner != null)
			{
				retVal = retVal && !lockableOwner.IsLocked;
			}

			return retVal;
		}

		/// <summary>
		/// Gets a value indicating whether the given user has the right to link my VM.
		/// </summary>
		/// <param name="user">The user we are interested in.</param>
		/// <returns>
		///   <c>true</c> if the specified user has the right to link my VM; otherwise, <c>false</c>.
		/// </returns>
		public override bool GetCanLink(User user)
		{
			return (this.Owner == null ? base.GetCanLink(user) : 
				((this.Owner as LogicalElementVM).CanLink && base.GetCanLink(user)));
		}

		/// <summary>
		/// Brings me to view.
		/// </summary>
		public override void BringToView()
		{
			// Workaround for manually added sheets - no owner, no attachment to parent, see DocumentVM.AddOnlyTestingSheet.
			bool isBatch = false;
			if (this.ParentVM == null)
			{
				var groupOwner = this.Owner as LogicalGroupVM;
				if (groupOwner != null)
				{
					DocumentVM document = groupOwner.RootDocument;
					if (document != null)
					{
						SchemeVM groupsScheme = document.GetSchemeChildByType(SchemeTypeM.Groups);
						if (groupsScheme != null)
						{
							Undo.BeginCommandBatch(LocalizationMgr.GetStringFormat("IDS_Undo_Bring_To_View_Sheet", this.Name));
							isBatch = true;
							groupsScheme.AttachChild(this, false, null, true);
						}
					}
				}
				else
				{
					var groupOwner1 = this.Owner as LogicalSDBusGroupVM;
					if (groupOwner1 != null)
					{
						DocumentVM document = groupOwner1.RootDocument;
						if (document != null)
						{
							SchemeVM sdbusGroupsScheme = document.GetSchemeChildByType(SchemeTypeM.SDBusGroups);
							if (sdbusGroupsScheme != null)
							{
								Undo.BeginCommandBatch(LocalizationMgr.GetStringFormat("IDS_Undo_Bring_To_View_Sheet", this.Name));
								isBatch = true;
								sdbusGroupsScheme.AttachChild(this, false, null, false);
							}
						}
					}
					else
					{
						return;
					}
				}
			}

			var parentScheme = this.ParentVM as SchemeVM;
			if (parentScheme != null)
			{
				DocumentVM doc = RootDocument;
				// Nothing changes when this is already the active sheet of the active scheme. Only
				// a batch opened for the attach above is closed here.
				if ((parentScheme.ActiveSheetVM == this) && (doc.ActiveSchemeVM == parentScheme))
				{
					// We are already there.
					if (isBatch)
					{
						Undo.EndCommandBatch();
					}

					return;
				}

				if (!isBatch)
				{
					Undo.BeginCommandBatch(LocalizationMgr.GetStringFormat("IDS_Undo_Bring_To_View_Sheet", this.Name));
					isBatch = true;
				}

				this.IsActive = true;
				if (Owner != null)
				{
					LogicalDeviceVM groupOwnerDevice = this.Owner.GetParentMasterOrComplexDevice();
					if (groupOwnerDevice != null)
					{
						DocumentVM doc2 = RootDocument;
						if (doc2 != null)
						{
							doc2.SetActiveDevices(groupOwnerDevice);
						}
					}
				}

				parentScheme.BringToView();

				if (isBatch)
				{
					Undo.EndCommandBatch();
				}
			}
		}

		public bool MoveVisualItemToMe(VisualItemVM draggedVisualVM, int? index = null, Point? position = null)
		{
			if (draggedVisualVM == null)
			{
				return false;
			}

			// The detach, attach and position changes below are recorded under this one undo
			// command.
			Undo.NewUndoCommand(LocalizationMgr.GetStringFormat("IDS_Undo_Move_Item_To_New_Sheet", draggedVisualVM.Name));

			// Disconnect moved elements before moving them to a different sheet/parent
			draggedVisualVM.Disconnect();
			// Remove from old parent and insert into new one at the given index.
			if (draggedVisualVM.ParentSheetVM != null)
			{
				draggedVisualVM.ParentSheetVM.DetachChild(draggedVisualVM);
			}

			this.AttachChild(draggedVisualVM, false, index, false);

			// Finally handle positions.
			draggedVisualVM.SetFinalPosition(position);

			// After inserting the new one we could be switched to a different scheme.
			this.BrowserRoot.BrowserExpandTo(draggedVisualVM);

			return true;
		}

		public void CheckOverlapping1ToAll(VisualElementVM visualItemVM)
		{
			if ((visualItemVM == null) || !visualItemVM.IsOverlappable)
			{
				return;
			}

			// Overlapping sheets.
			// Computation of overlapping is only done for the given visual element, i.e.
			// if (0,0) is overlapping with (1,1) this will be calculated.
			// If (1,1) is moved to (0,0) afterwards this will NOT be recalculated!

			bool isOverlapping = false;
			foreach (VisualItemVM visualVM in this.ChildrenVMReadOnly.OfType<VisualItemVM>()
				.Where(i => i.IsOverlappable))
			{
				if (visualItemVM != visualVM)
				{
					// Ignore overlapping different scheme items, i.e. must match!
					if (!(visualItemVM is VisualItemVM) ||
						((visualItemVM as VisualItemVM).TargetScheme == SchemeTypeM.NotDefined) ||
						(visualVM.TargetScheme == SchemeTypeM.NotDefined) ||
						((visualItemVM as VisualItemVM).TargetScheme == visualVM.TargetScheme))
					{
						if (visualItemVM.IsOverlappingWith(visualVM))
						{
							visualVM.IsOverlapping = true;
							isOverlapping = true;
						}
						else
						{
							// Check other items we may also touch because we may not touch visualItemVM.
							if (visualVM.IsOverlapping)
							{
								bool stillOverlapping = false;
								foreach (VisualItemVM otherVisualVM in ChildrenVMReadOnly.OfType<VisualItemVM>())
								{
									if (otherVisualVM != visualVM)
									{
										if (visualVM.IsOverlappingWith(otherVisualVM))
										{
											stillOverlapping = true;
											break;
										}
									}
								}

								visualVM.IsOverlapping = stillOverlapping;
							}
						}
					}
				}
			}

			visualItemVM.IsOverlapping = isOverlapping;
		}

		public void IsValid()
		{
			foreach (var childVM in this.ChildrenVMReadOnly)
			{
				if (childVM is VisualCanvasItemVM)
				{
					(childVM as VisualCanvasItemVM).IsValid();
				}
			}
		}

		/// <summary>
		/// Resolves required references inside view models.
		/// </summary>
		/// <param name="modelToViewModelMap">The model to view model map.</param>
		public override void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
		{
			base.ResolveViewModelReferences(modelToViewModelMap);
			if ((ModelAsSheetM.Owner != null) && modelToViewModelMap.ContainsKey(ModelAsSheetM.Owner) &&
				(modelToViewModelMap[ModelAsSheetM.Owner] is ISheetOwnerVM))
			{
				this.Owner = modelToViewModelMap[ModelAsSheetM.Owner] as ISheetOwnerVM;
			}
		}

		/// <summary>
		/// Makes the connection from the first connector to the second connector.
		/// </summary>
		/// <param name="firstConnectorVM">The first connector VM.</param>
		/// <param name="secondConnectorVM">The second connector VM.</param>
		/// <param name="IsDashedStyle">if set to <c>true</c> [is dashed style].</param>
		/// <param name="oneConnection">if set to <c>true</c> [one connection] - only connect one pair of connectors that match</param>
		public void ConnectTo(VisualConnectorVM firstConnectorVM, VisualConnectorVM secondConnectorVM, bool IsDashedStyle, bool oneConnection)
		{
			if ((firstConnectorVM == null) || (secondConnectorVM == null))
			{
				return;
			}

			// Connects only if the first connector yields a creator that accepts the second
			// connector; otherwise nothing happens. The connection style is then set on the second
			// connector's connection.
			ConnectionCreator cc = this.ModelAsSheetM.ConnectionManagerM.GetCreatorFor(firstConnectorVM.ModelAsConnector, new Point(), true);
			if (cc == null)
			{
				return;
			}

			// Connector is already taken being connected to an end connecting point - don't allow
			// to connect; just quit!
			if (!cc.CanConnectTo(secondConnectorVM.ModelAsConnector))
			{
				return;
			}

			cc.EndPoint(secondConnectorVM.ModelAsConnector, new Point());
			secondConnectorVM.ModelAsConnector.ConnectionM.Style = IsDashedStyle ? ConnectionStyle.eDashed : ConnectionStyle.eDefault;
		}

		/// <summary>
		/// Navigates to the VisualCanvasItemVM in the current sheet.
		/// </summary>
		/// <param name="canvasItemVM">The canvas item VM to navigate to.</param>
		/// <param name="scrollToCenter">if set to <c>true</c> [scroll to center].</param>
		public void NavigateToVisualCanvasItem(VisualCanvasItemVM canvasItemVM, bool scrollToCenter)
		{
			if (canvasItemVM == null)
			{
				return;
			}

			if (this.MyCanvas == null)
			{
				// Without a canvas, the target is only remembered as the initial scroll center. An
				// earlier center is kept, except on functional sheets, where the latest item wins.
				if (this.InitialScrollCenter == null || SchemeType == SchemeTypeM.Functional)
				{
					// Functional schemes may be scrolled to middle of wiring, whereas user may want the first device in the sheet; only applicable when the sheet is just opening
					this.InitialScrollCenter = canvasItemVM.Center;
				}
			}
			else
			{
				// Ensure the canvas item is centered if no other logical item is on the sheet.
				scrollToCenter |= !ChildrenVM.OfType<VisualCanvasItemVM>().Any(
						i => (i.LogicalElementVM != null) && (i != canvasItemVM));

				// Device in simple wiring sheet centered.
				MyCanvas.ScrollToItem(canvasItemVM.BoundingBoxExpanded, scrollToCenter || ((canvasItemVM is VisualItemVM) && canvasItemVM.IsMasterOrComplexDev));
			}
		}

		/// <summary>
		/// Determines whether [this browser can handle object] [the specified type].
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>
		///   <c>true</c> if [this browser can handle object] [the specified type]; otherwise, <c>false</c>.
		/// </returns>
		public bool CanAttachTypeInBrowser(Type type)
		{
			return (type == typeof(VisualItemVM)) || (type.IsSubclassOf(typeof(VisualItemVM)));
		}

		/// <summary>
		/// Called when owner changes name.
		/// </summary>
		public void OnOwnerNameChanged()
		{
			RaiseAllNamesProperties();
		}

		/// <summary>
		/// Refreshes the visual title shown in the canvas.
		/// </summary>
		/// <param name="visTitle">The visual title - optional.</param>
		public void RefreshVisualTitle(VisualTitleItemVM visTitle = null)
		{
			if (visTitle != null)
			{
				AddVisualTitle(visTitle);
			}
			else
			{
				UpdateVisualTitle();
			}
		}

		public Point FindFirstFreePosition(int startXGridsteps = 0)
		{
			double gridStep = 60;

			if (gridStep < 10)
			{
				gridStep = 100;
			}

			Point pos = new Point();
			pos.X = startXGridsteps * gridStep;
			bool found = false;
			while (pos.X < 1980)
			{
				while (pos.Y < 1440)
				{
					if (GetFisrtVisItemOnPosition(pos) == null)
					{
						found = true;
						break;
					}

					pos.Y += gridStep;
				}

				if (found)
				{
					break;
				}

				pos.Y = 0;
				pos.X += gridStep;
			}

			return found ? pos : new Point();
		}

		/// <summary>
		/// Adds a selection object to the current highlight set.
		/// </summary>
		/// <param name="selObj">The selection object (typically a logical device) which should be highlighted.</param>
		public void AddToHighlightSet(ISelectionObj selObj)
		{
			if ((selObj == null) || _highlightSet.Contains(selObj))
			{
				return;
			}

			var objVM = selObj as ObjectVM;
			// An object that is not yet attached to a parent is not added. It is explicitly left
			// unhighlighted.
			if ((objVM != null) && (objVM.ParentVM == null))
			{
				// Cannot be highlighted yet.
				selObj.IsHighlighted = false;
			}
			else
			{
				_highlightSet.Add(selObj);
				selObj.IsHighlighted = true;
			}
		}

		/// <summary>
		/// Removes a selection object from the current highlight set.
		/// </summary>
		/// <param name="selObj">The selection object (typically a logical device).</param>
		public void RemoveFromHighlightSet(ISelectionObj selObj)
		{
			if ((selObj == null) || !_highlightSet.Contains(selObj))
			{
				return;
			}

			_highlightSet.Remove(selObj);
			selObj.IsHighlighted = false;
		}

		/// <summary>
		/// Clears the highlight set.
		/// </summary>
		/// <param name="keepHighlighted">Optional: A list of objects which shall stay highlighted.</param>
		public void ClearHighlightSet(List<ISelectionObj> keepHighlighted = null)
		{
			// List required to avoid collection modified exception.
			var removeFromHighlightSet = _highlightSet.ToList();
			if (keepHighlighted != null)
			{
				// Items in keepHighlighted stay in the set and keep their IsHighlighted state.
				removeFromHighlightSet = removeFromHighlightSet.Except(keepHighlighted).ToList();
			}

			removeFromHighlightSet.ForEach(obj => RemoveFromHighlightSet(obj));
		}

		public override bool CanHaveNewName(string newName, out string errorMessage)
		{
			SchemeVM scheme = this.ParentAsScheme;
			// Names are compared with the computed Name of the other sheets, so a clash with a
			// default-generated name is also rejected.
			if ((scheme != null) && scheme.SheetsVM.Where(s => s != this).Any(s => s.Name == newName))
			{
				errorMessage = LocalizationMgr.GetStringFormat("IDS_Sheet_With_Name_Exists", newName);
				return false;
			}

			errorMessage = "";
			return true;
		}

		/// <summary>
		/// Refreshes the visual items by rebinding the content of each visual item.
		/// </summary>
		internal void RefreshVisualItems()
		{
			List<Control> visualElements = new List<Control>();
			// Throws if no SheetV bound to this VM is currently in the main window.
			SheetV view = Application.Current.MainWindow.FindVisualChildren<SheetV>(true).First(sheet => sheet.DataContext == this);
			visualElements.AddRange(view.FindVisualChildren<ItemV>(true));
			visualElements.AddRange(view.FindVisualChildren<ConnectorV>(true));
			foreach (Control control in visualElements)
			{
				var container = control.GetFirstVisualChild<ContentPresenter>();
				var content = container.Content;
				// Setting the content to null and then back makes WPF rebuild the templates, so
				// items are redrawn without replacing their VMs.
				container.Content = null;
				container.Content = content;
			}
		}

		protected override IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
		{
			SchemeVM scheme = this.ParentVM as SchemeVM;
			if ((scheme != null) && (this.Owner is LogicalDeviceVM))
			{
				yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Add_New_Sheet"),
					Commands.AddNewSheetCommand,
					Branding.Icon_AddNewSheet_16, null)
				{
					CommandParameter = new AddNewSheetCommand.NewSheetCommandParams(scheme, this.Owner)
				};
			}

			if (!isForBrowser || (this.ParentVM == null))
			{
				// Move Backward is offered in the canvas menu, and in the browser only for a sheet
				// with no parent; Move Forward below is offered in both. Both run through
				// RelayCommand, so CanMoveUp and CanMoveDown decide whether the entries are
				// enabled.
				yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Move_Backward"),
						new RelayCommand(this.MoveUp, this.CanMoveUp),
						Branding.Icon_MoveLeft_16);
			}

			yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Move_Forward"),
				new RelayCommand(this.MoveDown, this.CanMoveDown),
				Branding.Icon_MoveRight_16);

			if (this.SchemeType == SchemeTypeM.Groups)
			{
				// We can close only if the we are in groups scheme.
				yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Close"),
					this.CloseCommand,
					Branding.Icon_Close_Button_Dark_16);
			}

			if (!isForBrowser)
			{
				yield return new ContextMenuItemVM();
			}

			foreach (var o in base.GetContextMenu(isForBrowser, !isForBrowser))
			{
				yield return o;
			}
		}


		/// <summary>
		/// Called when children has changed.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <param name="oldItems">The old items.</param>
		/// <param name="newItems">The new items.</param>
		protected override void OnChildrenChanged(System.Collections.Specialized.NotifyCollectionChangedAction action, IEnumerable<ObjectVM> oldItems, IEnumerable<ObjectVM> newItems)
		{
			bool checkOverlapping = false;
			if (action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				foreach (var visElem in oldItems.OfType<VisualElementVM>())
				{
					if (RootDocument != null)
					{
						RootDocument.RemoveFromSelSet(visElem);
					}

					if (visElem.IsOverlapping)
					{
						checkOverlapping = true;
					}
				}
			}
			else if (action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (var visElem in newItems.OfType<VisualElementVM>())
				{
					if (visElem.IsSelected)
					{
						RootDocument.AddToSelSet(visElem);
					}

					if (visElem.IsOverlapping)
					{
						checkOverlapping = true;
					}
				}
			}

			if (checkOverlapping)
			{
				foreach (var visElem in this.ChildrenVMReadOnly.OfType<VisualElementVM>())
				{
					if (visElem.IsOverlapping)
					{
						// This will also update the other elements!
						this.CheckOverlapping1ToAll(visElem);
					}
				}
			}
		}

		/// <summary>
		/// Get notified about an attached child object.
		/// </summary>
		/// <param name="attachedChild">The attached child.</param>
		protected override void OnChildAttached(ObjectVM attachedChild)
		{
			base.OnChildAttached(attachedChild);

			// Before setting the TargetScheme for new visual items we should make sure that ParentScheme/RootDocumet/Scheme etc... have been initialized properly
			//              However, the SheetVM is often created BEFORE it the document is initialized, so the Sheets-Scheme have not been initalized at this time. For this
			//              reason we use a ImportOpenPostProcessor which will refresh the sheets after init.
			if (DocumentVM.IsOpening)
			{
				return;
			}

			if (attachedChild is VisualCanvasItemVM)
			{
				VisualCanvasItemVM visualItemVM = (VisualCanvasItemVM)attachedChild;

				// Groups sheets are not initialized as the IdToVM map is too complex to build this case as well...
				//       Group sheets need to update the target scheme history map as well, otherwise they cause a crash and
				//       group sheets are not visible in the groups scheme.
				if (this.SchemeType == SchemeTypeM.NotDefined && this.ModelAsSheetM.Owner is LogicalGroupM)
				{
					visualItemVM.TargetScheme = SchemeTypeM.Groups;
					return;
				}

				// Possible to disconnect wire from device by drag and drop when two target schemes are possible.
				if(visualItemVM.TargetScheme == SchemeTypeM.NotDefined)
				{
					visualItemVM.TargetScheme = this.SchemeType;
				}
			}
		}

		/// <summary>
		/// Called when my properties have changed.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			// Pretty printed in undo/redo (since distinct), do not update here!
			if (UndoRoot.Current.IsUndoingOrRedoing)
			{
				return;
			}

			if (propertyName == "Name")
			{
				// Updating the title - around the sheet - in the sheet view.
				this.RefreshVisualTitle(null);
			}
		}

		/// <summary>
		/// Called after deserialization of this object - all properties have been restored.
		/// </summary>
		public override void OnLoaded()
		{
			base.OnLoaded();

			var doc = this.RootDocument;
			if (doc != null)
			{
				// After loading, every visual item is registered with the document, and overlap
				// flags are recomputed because they are not trusted from the saved data.
				foreach (var visualVM in this.GetAllDescendantsAs<VisualItemVM>())
				{
					doc.RegisterToVisualItemObserver(visualVM);
				}
			}

			foreach (VisualElementVM visualElementVM in this.ChildrenVMReadOnly.OfType<VisualElementVM>())
			{
				this.CheckOverlapping1ToAll(visualElementVM);
			}
		}

		/// <summary>
		/// Creates and adds the library item to the scheme. Will do undo automatically.
		/// </summary>
		/// <param name="droppedObjectId">The representation of the dropped object.</param>
		/// <param name="droppedobjectPos">The position where the item was dropped.</param>
		/// <param name="selectAddedObjects">if set to <c>true</c> do automatically select added objects.</param>
		/// <param name="customParams">A dictionary holding custom parameters for deep customization - or <c>null</c> if default params are used.</param>
		/// <param name="networkOwner">The VM which will hold this network - can be <c>null</c> in which case we will auto-find one appropriate.</param>
		/// <returns>A list of all the added ObjectVMs;
		/// otherwise an empty sequence if object could not be added.</returns>
		public IEnumerable<ObjectVM> DoLibraryDrop(string droppedObjectId, Point droppedobjectPos, bool selectAddedObjects = true, IDictionary<string, object> customParams = null, ObjectVM networkOwner = null)
		{
			if (string.IsNullOrEmpty(droppedObjectId))
			{
				return Enumerable.Empty<ObjectVM>();
			}

			// Create a cloned instance.
			var libObj = SafePlcApi.Current.LibraryProvider.GetLibraryObject(droppedObjectId);
			if ((libObj == null) || (libObj is LibraryFolder))
			{
				return Enumerable.Empty<ObjectVM>();
			}

			// Drag and drop - terminals can only be dropped in locations.
			var parsingErrors = libObj.GetMyAndChildrenParsingErrors();
			if (!string.IsNullOrEmpty(parsingErrors))
			{
				SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
					parsingErrors,
					"IDS_Error",
					MessageBoxButton.OK,
					MessageBoxImage.Hand);
				return Enumerable.Empty<ObjectVM>();
			}

			//End of the terminal drop handling

			DocumentVM doc = RootDocument;
			if (doc == null)
			{
				return Enumerable.Empty<ObjectVM>();
			}

			bool oldLibraryUpdating = doc.Library.EnabledUpdating;
			// Library view updates are suspended for the whole drop. Every return after this point
			// must restore oldLibraryUpdating, or the library stays frozen.
			doc.Library.EnabledUpdating = false;

			// Determine target scheme based on current parent scheme (which I should have at this point)
			SchemeTypeM myScheme = this.ParentVM is SchemeVM ? ((SchemeVM)this.ParentVM).SchemeType : SchemeTypeM.NotDefined;

			// Custom handling for GroupInterfaces (adding one device does not imply all interface to be added as well)
			if (libObj.ContainsAnyLogicalType("GroupInput") || libObj.ContainsAnyLogicalType("GroupOutput"))
			{
				if ((myScheme == SchemeTypeM.Functional) ||
					(myScheme == SchemeTypeM.Groups) ||
					(myScheme == SchemeTypeM.FastChannel))
				{
					LogicalGroupInterfaceVM groupIf = null;
					foreach (VisualGroupVM groupVM in ChildrenVMReadOnly.OfType<VisualGroupVM>())
					{
						var rect = groupVM.BoundingBox;
						if (rect.Contains(droppedobjectPos))
						{
							groupIf = groupVM.LogicalGroupVM.AddGroupInterface(libObj, true, null);
							break;
						}
					}

					if ((myScheme == SchemeTypeM.Functional) || (groupIf != null))
					{
						doc.Library.EnabledUpdating = oldLibraryUpdating;
						return groupIf != null ? new LogicalGroupInterfaceVM[] { groupIf } : Enumerable.Empty<LogicalGroupInterfaceVM>();
					}
				}
			}
			// End of the GroupInterfaces handling

			List<ObjectVM> viewModels = VisualElementVM.CreateItemViewModel(droppedObjectId, droppedobjectPos, myScheme, doc)?.ToList();
			if ((viewModels == null) || !viewModels.Any())
			{
				doc.Library.EnabledUpdating = oldLibraryUpdating;
				return Enumerable.Empty<ObjectVM>();
			}

			// NetworkConnections are to be added to the MASTER device
			foreach (var netVM in viewModels.OfType<NetworkVM>())
			{
				// Networks are attached at index 0 of the given owner, or else of the master
				// device above this sheet's owner. With neither present, the network is created
				// but attached to no parent.
				ObjectVM networkOwnerOrDefault = networkOwner ?? this.Owner?.RootAsMasterDevice;
				networkOwnerOrDefault?.AttachChild(netVM, false, 0, false);
			}

			// Now ensure init is performed for all affected logical devices before assigning terminals in OnAddedToScheme
			var updatePropertiesList = new HashSet<LogicalElementVM>();
			foreach (var droppedObject in viewModels)
			{
				if ((droppedObject is VisualItemVM) && ((droppedObject as VisualItemVM).LogicalElementVM != null))
				{
					updatePropertiesList.Add((droppedObject as VisualItemVM).LogicalElementVM);
				}
				else if (droppedObject is LogicalElementVM)
				{
					updatePropertiesList.Add((LogicalElementVM)droppedObject);
				}
				else if (droppedObject is ElementObjectVM)
				{
					(droppedObject as ElementObjectVM).UpdateProperties();
				}
			}

			foreach (LogicalElementVM logicalElementVM in updatePropertiesList)
			{
				logicalElementVM.UpdateProperties();
			}

			// We have viewModels; now we add connectors and connections etc.
			// Some connections may be needed to be recreated, such as soft-wire, bus-connections, ...
			foreach (var logicalElement in updatePropertiesList)
			{
				logicalElement.HandleConnectors();
			}

			// Finally we add the elements to us (their parents).
			foreach (VisualElementVM droppedObject in viewModels.OfType<VisualElementVM>())
			{
				droppedObject.UpdateChildrenAndConnectorPositions();
				if ((droppedObject is VisualCanvasItemVM) && (myScheme != SchemeTypeM.NotDefined))
				{
					// Add to scheme - do NOT add directly to this.
					if (!doc.InsertVisualChildTo(droppedObject, (droppedObject as VisualCanvasItemVM).TargetScheme, this))
					{
						doc.Library.EnabledUpdating = oldLibraryUpdating;
						return Enumerable.Empty<ObjectVM>();
					}

					// Network sheets may be newly created and the sheet is not rendered yet - therefore they
					// have random size, which may be too large to move them automatically.
					// Spaces like top/left are 0 if no element is on canvas
					//
					if ((myScheme != SchemeTypeM.GlobalNetwork) &&
						(droppedObject.TargetScheme == SchemeTypeM.GlobalNetwork) &&
						droppedObject.IsMaster && doc.IsGlobalNetworkMode)
					{
						LogicalDeviceVM bottomMaster = doc.LogicalTreeVM.RealMasterDevicesVM
							.LastOrDefault(logMaster => logMaster != droppedObject.LogicalElementVM);
						if (bottomMaster != null)
						{
							VisualElementVM bottomMasterVM = bottomMaster.GetVisualElementForSchemeType(SchemeTypeM.GlobalNetwork);
							if (bottomMasterVM != null)
							{
								if (bottomMasterVM.AbsTop >= droppedObject.AbsTop)
								{
									droppedObject.AbsTop = bottomMasterVM.AbsTop + 60 + 1;
								}
							}
						}
					}

					droppedObject.SetFinalPosition();
				}
				else if (!AttachChild(droppedObject))
				{
					doc.Library.EnabledUpdating = oldLibraryUpdating;
					return Enumerable.Empty<ObjectVM>();
				}
			}

			// Last notify everything that drop happened so that e.g. visual bus items can check for connected logical buses etc
			foreach (var droppedObject in viewModels.OfType<VisualCanvasItemVM>())
			{
				droppedObject.OnDropped();
			}

			// Inform all new drop
			foreach (var o in updatePropertiesList)
			{
				// Any logical element that refuses the drop ends the whole operation with an empty
				// result. Items already attached stay attached, but the library updating flag is
				// still restored.
				if (!o.OnDropped(customParams))
				{
					doc.Library.EnabledUpdating = oldLibraryUpdating;
					return Enumerable.Empty<ObjectVM>();
				}
			}

			CreatePredefinedConnections(viewModels);

			// At least select them
			if (selectAddedObjects)
			{
				doc.ClearSelSet();
				foreach (ObjectVM objVM in viewModels)
				{
					objVM.IsSelected = true;
				}
			}

			doc.Library.EnabledUpdating = oldLibraryUpdating;
			if (updatePropertiesList.Any())
			{
				doc.UpdateLibraryView();
			}

			return viewModels;
		}


		#endregion

		#region Internals

		private void AddVisualTitle(VisualTitleItemVM visualTitleVM)
		{
			if (visualTitleVM == null)
			{
				return;
			}

			// If we already have one, return.
			if (ChildrenVMReadOnly.Any(i => i is VisualTitleItemVM))
			{
				return;
			}

			var doc = this.RootDocument;
			visualTitleVM.TargetScheme = this.SchemeType;
			AttachChild(visualTitleVM, false, null, false);
			if ((doc != null) &&
				(doc.ActiveSchemeVM.ActiveSheetVM == this))
			{
				if (MyCanvas != null)
				{
					MyCanvas.ScrollToItem(visualTitleVM.BoundingBoxExpanded, false);
				}
			}
		}

		private void UpdateVisualTitle()
		{
			List<VisualTitleItemVM> titles = ChildrenVMReadOnly.OfType<VisualTitleItemVM>().ToList();
			if (!titles.Any())
			{
				return;
			}

			var title = titles.First();
			title.SetPropertiesFromParent();
		}

		private VisualItemVM GetFisrtVisItemOnPosition(Point pos)
		{
			foreach (VisualItemVM visVM in this.ChildrenVMReadOnly.OfType<VisualItemVM>())
			{
				// The hit test is half-open: the left and top edges count as inside, while the
				// right and bottom edges do not.
				if ((pos.X >= visVM.AbsLeft) && (pos.Y >= visVM.AbsTop) &&
					(pos.X < (visVM.AbsLeft + visVM.Width)) && (pos.Y < (visVM.AbsTop + visVM.Height)))
				{
					return visVM;
				}
			}

			return null;
		}

		private void CreatePredefinedConnections(List<ObjectVM> viewModels)
		{
			PredefinedConnectionsCreator creator = new PredefinedConnectionsCreator(this.ConnectionManagerVM);
			creator.CreateConnections(viewModels);
		}

		private void MoveUp()
		{
			ParentVM.MoveChildUp(this);
		}

		private void MoveDown()
		{
			ParentVM.MoveChildDown(this);
		}

		#endregion
	}
}
