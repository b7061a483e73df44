/*
 * Shows a logical output terminal whose size along one axis and connector position follow its
 * IDP_Connector_Orientation dynamic property. TextSize maps to the width for Left and Right and to
 * the height for Top and Bottom. OnPropertyChanging captures the orientation before it changes.
 * OnDynamicPropertyChanged then moves the connector to the matching edge and swaps width and
 * height when the axis changes.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.ViewModel.Document
{
	// Визуальный элемент логического выходного терминала
	internal class VisualTerminalOutVM : VisualItemVM, IBaseTerminalInOutVM
	{
		/// <summary>
		/// Orientation before the pending change. It is set in OnPropertyChanging and updated after
		/// each orientation change is applied.
		/// </summary>
		private Orientation _oldOrientation;

		public VisualTerminalOutVM(Model.VisualTerminalOutM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
		: base(model, modelToViewModelMap, isPreview)
		{
		}

		public override bool IsRoundedToGrid
		{
			get	{ return false;	}
		}

		public override bool IsVisibleInBrowser
		{
			get
			{
				// The output is hidden from the browser when its logical terminal belongs to a
				// logical input terminal.
				var visualTermOutVM = LogicalElementVM as LogicalTerminalOutVM;
				if (visualTermOutVM != null && visualTermOutVM.ParentVM is LogicalTerminalInVM) return false;
				return base.IsVisibleInBrowser;
			}
		}

		public double TextSize
		{
			get
			{
				// Top and Bottom map to height. Every other value, including None, maps to width.
				var orientation = GetOrientation();
				if(orientation == Orientation.Top || orientation == Orientation.Bottom)
					return Height;

				return Width;
			}
			set
			{
				Orientation orientation = GetOrientation();
				switch (orientation)
				{
					case Orientation.Left:
						Width = value;
						break;
					case Orientation.Right:
						var oldWidth = Width;
						Width = value;
						// Keeps the right edge fixed. With AbsLeft 100, a width change from 40 to
						// 60 moves the left to 100 - 60 + 40 = 80, so the right edge stays at 140.
						SetFinalPosition(new System.Windows.Point(AbsLeft - Width + oldWidth, AbsTop));
						break;
					case Orientation.Top:
						Height = value;
						break;
					case Orientation.Bottom:
						var oldHeight = Height;
						Height = value;
						// Keeps the bottom edge fixed, in the same way the Right case keeps the
						// right edge.
						SetFinalPosition(new System.Windows.Point(AbsLeft, AbsTop - Height + oldHeight));
						break;
				}

				// Connections are re-fitted even for None orientation, where the size itself is
				// not changed.
				AdjustConnectionsToConnectors();
			}
		}

		public void OnParentChangedOnLogicalTerminalOut()
		{
			RaisePropertyChanged("IsVisibleInBrowser");
		}

		protected override void OnPropertyChanging(string propertyName, object originalValue, ref object newValue)
		{
			base.OnPropertyChanging(propertyName, originalValue, ref newValue);

			// Read before the new value is stored, and only when the property exists.
			if (propertyName == "IDP_Connector_Orientation" && HasDynamicProperty("IDP_Connector_Orientation"))
				_oldOrientation = Utils.StringToOrientation(this["IDP_Connector_Orientation"] as string);
		}

		protected override void OnDynamicPropertyChanged(string propertyName)
		{
			base.OnDynamicPropertyChanged(propertyName);

			if(propertyName == "IDP_Connector_Orientation")
			{
				var connectorVM = GetAllConnectors().FirstOrDefault();
				if (connectorVM == null) return;

				var orientation = GetOrientation();
				switch (orientation)
				{
					case Orientation.Left:
						// RelPosInParent is a fraction of width and height, so (0, 0.5) is the
						// middle of the left edge.
						connectorVM.RelPosInParent = new System.Windows.Vector(0, 0.5);
						// The swap happens only when the axis changes. For example, turning from
						// Top to Left makes a 20x60 element 60x20, while turning from Right to
						// Left keeps its size.
						if (_oldOrientation == Orientation.Top || _oldOrientation == Orientation.Bottom)
							SwapWidthAndHeight();
						break;

					case Orientation.Right:
						connectorVM.RelPosInParent = new System.Windows.Vector(1, 0.5);
						if (_oldOrientation == Orientation.Top || _oldOrientation == Orientation.Bottom)
							SwapWidthAndHeight();
						break;

					case Orientation.Top:
						connectorVM.RelPosInParent = new System.Windows.Vector(0.5, 0);
						if (_oldOrientation == Orientation.Left || _oldOrientation == Orientation.Right)
							SwapWidthAndHeight();
						break;

					case Orientation.Bottom:
						connectorVM.RelPosInParent = new System.Windows.Vector(0.5, 1);
						if (_oldOrientation == Orientation.Left || _oldOrientation == Orientation.Right)
							SwapWidthAndHeight();
						break;
				}
				// The new value is stored so that the next orientation change compares against it.
				_oldOrientation = orientation;

				AdjustConnectionsToConnectors();				
			}
		}

		private Orientation GetOrientation()
		{
			// Returns None when the element has no orientation property.
			if (!HasDynamicProperty("IDP_Connector_Orientation")) return Orientation.None;
			return Utils.StringToOrientation(this["IDP_Connector_Orientation"] as string);
		}

		private void SwapWidthAndHeight()
		{
			var width = Width;
			Width = Height;
			Height = width;
		}
	}
}
