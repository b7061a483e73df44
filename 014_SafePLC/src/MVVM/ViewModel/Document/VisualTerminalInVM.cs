/*
 * Visual view model for an input terminal on a sheet. Browser children, text colour and drag
 * preview come from its logical terminal when one is attached. The IDP_Connector_Orientation
 * dynamic property drives the connector's position and the item's width and height.
 * OnPropertyChanging records the old orientation before a change, and OnDynamicPropertyChanged
 * compares it with the new one to decide whether to swap the dimensions.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.ComponentModel;
using GalaSoft.MvvmLight.CommandWpf;
using SafePLC.Core.UndoFw;
using System.Windows;
using SafePLC.Core;
using System.Windows.Media;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Library;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.ViewModel.Document
{
    internal class VisualTerminalInVM : VisualItemVM, IBaseTerminalInOutVM
    {
        #region Construcor
        /// <summary>
        /// For creating new object from model when reading the file
        /// </summary>
        /// <param name="model">Model of this object</param>
        /// <param name="modelToViewModelMap">Current ModelToViewModelMap</param>
        public VisualTerminalInVM(VisualTerminalInM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
            : base(model, modelToViewModelMap, isPreview)
        {
        }
        #endregion
        /// <summary>
        /// Shows the logical terminal's children in the browser, and uses the base collection only
        /// when no logical element is attached.
        /// </summary>
        public override System.ComponentModel.ICollectionView ChildrenForBrowser
        {
            get
            {
                if (LogicalElementVM != null)
                {
                    return LogicalElementVM.ChildrenForBrowser;
                }
                else
                    return base.ChildrenForBrowser;
            }
        }

        /// <summary>
        /// Returns the LogicalTerminalInVM this belongs to
        /// </summary>
        public LogicalTerminalInVM LogicalTerminalInVM
        {
            // A direct cast gives null when no logical element is attached and throws if the
            // element is of another type.
            get { return (LogicalTerminalInVM)LogicalElementVM; }
        }

        [LocalizedCategory("IDS_Name"), LocalizedDisplayName("IDS_Text_Text_Color")]
        public Color TextColor
        {
            // The colour is stored on the logical terminal, so the visual item only passes reads
            // and writes through to it.
            get { return LogicalTerminalInVM.TextColor; }
            set { LogicalTerminalInVM.TextColor = value; }
        }

        /// <summary>
        /// Returns the Visual value for drag operation. It will hold the corresponding VisualOutput visual value so you get visual "symmetry" in sheet while dragging items.
        /// </summary>
        public override object PreviewObjectForDragTemplate
        {
            get
            {
                if (LogicalElementVM is LogicalTerminalInVM)
                {
                    // Shows the preview of the paired library terminal-out, so a dragged input
                    // looks like the output. Without a pair it falls back to the base preview.
                    var model = (this.LogicalElementVM as LogicalTerminalInVM).GetMyLibraryTerminalOutPair();
                    if (model != null)
                        return new LibraryObjectVM(model, null).PreviewObjectForDragTemplate;
                }
                return base.PreviewObjectForDragTemplate;
            }
        }

        public override bool HasAddToFunctionalIcon
        {
            get { return true; }
        }

        public override bool HasAddToFastChannelIcon
        {
            get { return true; }
        }

        /// <summary>
        /// Returns false. We can alway resize this object to any value (it will not break any constraint)
        /// </summary>
        public override bool IsRoundedToGrid
        {
            get
            {
                return false;
            }
        }

        public double TextSize
        {
            get
            {
                Orientation orientation = GetOrientation();
                // The text runs along the connector's edge, so Top and Bottom use Height and every
                // other orientation, None included, uses Width.
                return (orientation == Orientation.Top || orientation == Orientation.Bottom) ? Height : Width;
            }
            set
            {
                // With no orientation the default branch leaves the size unchanged.
                switch (GetOrientation())
                {
                    default:
                        break;
                    case Orientation.Left:
                        Width = value;
                        break;
                    case Orientation.Right:
                        // Moves the left edge so the right edge stays put. For example, AbsLeft
                        // 100 and width 40 growing to 60 gives a new left of 100 - 60 + 40 = 80,
                        // and the right edge stays at 140.
                        double oldWidth = Width;
                        Width = value;
                        SetFinalPosition(new Point(AbsLeft - Width + oldWidth, AbsTop));
                        break;
                    case Orientation.Top:
                        Height = value;
                        break;
                    case Orientation.Bottom:
                        // Moves the top edge in the same way, so the bottom edge stays fixed while
                        // the height changes.
                        double oldHeight = Height;
                        Height = value;
                        SetFinalPosition(new Point(AbsLeft, AbsTop - Height + oldHeight));
                        break;
                }
            }
        }

        public override bool CanDropToFunctionalSheet(object sheetOwner)
        {
            // A drop is allowed only into the sheet whose owner is the logical terminal's parent
            // sheet owner.
            return LogicalTerminalInVM != null && LogicalTerminalInVM.ParentSheetOwner == sheetOwner;
        }

        public override bool CanDropToFastChannelSheet(object sheetOwner)
        {
            return LogicalTerminalInVM != null && LogicalTerminalInVM.ParentSheetOwner == sheetOwner;
        }

        #region Event handlers
        /// <summary>
        /// Holds the orientation in force before the latest change; OnDynamicPropertyChanged
        /// compares the new orientation against it.
        /// </summary>
        Orientation _oldOrientation;

        protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
        {
            base.OnPropertyChanging(propertyName, originalValue, ref newValue);
            if (propertyName == "IDP_Connector_Orientation")
            {
                // Read only when the property already exists; otherwise the previously stored
                // orientation is kept.
                if (HasDynamicProperty("IDP_Connector_Orientation"))
                    _oldOrientation = Utils.StringToOrientation(this["IDP_Connector_Orientation"] as string);
            }
        }

        protected override void OnDynamicPropertyChanged(string propertyName)
        {
            base.OnDynamicPropertyChanged(propertyName);
            if (propertyName == "IDP_Connector_Orientation")
            {
                VisualConnectorVM connector = GetAllConnectors().FirstOrDefault();
                // Without a connector nothing moves, and _oldOrientation is not updated.
                if (connector == null)
                    return;
                Orientation orientation = GetOrientation();
                switch (orientation)
                {
                    case Orientation.Left:
                        // RelPosInParent is relative to the item, so (0, 0.5) is the middle of the
                        // left edge and (1, 0.5) the middle of the right.
                        connector.RelPosInParent = new Vector(0, 0.5);
                        // Width and height are swapped only when the axis changes. For example,
                        // going from Top to Left turns a 20 by 60 item into 60 by 20, while Left
                        // to Right keeps its size.
                        if (_oldOrientation == Orientation.Top || _oldOrientation == Orientation.Bottom)
                            SwapWidthAndHeight();
                        break;
                    case Orientation.Right:
                        connector.RelPosInParent = new Vector(1, 0.5);
                        if (_oldOrientation == Orientation.Top || _oldOrientation == Orientation.Bottom)
                            SwapWidthAndHeight();
                        break;
                    case Orientation.Top:
                        connector.RelPosInParent = new Vector(0.5, 0);
                        if (_oldOrientation == Orientation.Left || _oldOrientation == Orientation.Right)
                            SwapWidthAndHeight();
                        break;
                    case Orientation.Bottom:
                        connector.RelPosInParent = new Vector(0.5, 1);
                        if (_oldOrientation == Orientation.Left || _oldOrientation == Orientation.Right)
                            SwapWidthAndHeight();
                        break;
                }
                // Stored so the next change is compared against this orientation.
                _oldOrientation = orientation;
                // Connections are re-routed after the connector has moved and the size has been
                // updated.
                AdjustConnectionsToConnectors();
            }
        }

        private Orientation GetOrientation()
        {
            // None when the property is absent; None matches no case in the switches above, so it
            // changes nothing.
            return HasDynamicProperty("IDP_Connector_Orientation") ? Utils.StringToOrientation(this["IDP_Connector_Orientation"] as string) : Orientation.None;
        }

        private void SwapWidthAndHeight()
        {
            double tmp = Width;
            Width = Height;
            Height = tmp;
        }
        #endregion
    }
}
