/*
 * Represents an element drawn inside a canvas item, such as an input or output of a functional
 * block, placed by an offset stored relative to its parent. Questions of deleting and moving are
 * handed to the owning canvas item, found by walking up the parent chain through MyCanvasItemVM.
 * Position setters also raise RelPosInParent and AbsolutePos, so bindings to either form refresh.
 * Signal tracing runs through the item's own connectors when it has any, and otherwise continues
 * at the parent element.
 */
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// child visual items are used to visualize inputs/outputs on functional blocks or just some child visual elements in composite/complex device directories
    /// </summary>
    class VisualChildItemVM : VisualElementVM
    {
        public VisualChildItemVM(VisualChildItemM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
            : base(model, modelToViewModelMap, isPreview)
        {
            // Child items allow renaming, as canvas items do.
            IsRenamingAllowed = true;
        }

        public override double AbsLeft
        {
            get
            {
                return base.AbsLeft;
            }
            set
            {
                // After the base setter, both the relative offset and the absolute position are
                // announced, so bindings to either one refresh when the left coordinate changes.
                base.AbsLeft = value;

                RaisePropertyChanged("RelPosInParent");
                RaisePropertyChanged("AbsolutePos");
            }
        }

        public override double AbsTop
        {
            get
            {
                return base.AbsTop;
            }
            set
            {
                base.AbsTop = value;

                RaisePropertyChanged("RelPosInParent");
                RaisePropertyChanged("AbsolutePos");
            }
        }

        public Vector RelPosInParent
        {
            get
            {
                return ModelAsVisualElementM.VisualData.RelPosInParent;
            }
            set
            {
                // The offset is written straight into the model's visual data as given, with no
                // bounds check against the parent.
                ModelAsVisualElementM.VisualData.RelPosInParent = value;
                RaisePropertyChanged("RelPosInParent");
                RaisePropertyChanged("AbsolutePos");
            }
        }

        /// <summary>
        /// initially overwrote to scale text items because of the scaling issues, but it turns out that this fix is not needed any more
        /// #regTextScaling
        /// </summary>
        public override Rect BoundingBoxExpanded
        {
            get
            {
                // This is a plain rectangle from the absolute position and size, with no expansion
                // margin added.
                return new Rect(AbsLeft, AbsTop, Width, Height);
            }
        }

        public override bool IsRoundedToGrid
        {
            get
            {
                // Child items are not snapped to the grid, so they keep their exact offsets inside
                // the parent.
                return false;
            }
        }

        public override bool IsFiltered
        {
            get
            {
                return true;
            }
        }

        public override bool IsOverlappable
        {
            get
            {
                return false;
            }
        }

        public override bool CanBeDeletedByUser
        {
            get
            {
                // Deletion depends on the owning canvas item; a child with no canvas item above it
                // gives false.
                return ObjectToDelete != null && ObjectToDelete.CanBeDeletedByUser;
            }
        }

        public override IDeletableObj ObjectToDelete
        {
            get
            {
                // Deleting a child targets its whole canvas item rather than the child alone.
                return MyCanvasItemVM;
            }
        }

        public override bool IsDocSelSetFriendly
        {
            get
            {
                return true;
            }
        }

        public override bool IsMoveable
        {
            get
            {
                // If the base does not allow moving, the result follows the owning canvas item,
                // and it is false when there is none.
                if (base.IsMoveable)
                {
                    return true;
                }

                VisualCanvasItemVM myCanvasItemVM = MyCanvasItemVM;
                return (myCanvasItemVM != null && myCanvasItemVM.IsMoveable);
            }
        }

        public override VisualCanvasItemVM MyCanvasItemVM
        {
            get
            {
                // Recurses through the parents, so a nested child resolves to the same canvas
                // item; it returns null as soon as a parent is not a VisualElementVM.
                VisualElementVM parentElementVM = ParentVM as VisualElementVM;

                if (parentElementVM == null)
                {
                    return null;
                }

                return parentElementVM.MyCanvasItemVM;
            }
        }

        public override void OnTraceForward(List<string> trackedElements)
        {
            // When this child has connectors for this query, base tracing handles it and the
            // parent is not visited.
            if (GetConnectors(false).Any())
            {
                base.OnTraceForward(trackedElements);
                return;
            }

            VisualElementVM parentElementVM = ParentVM as VisualElementVM;

            if (parentElementVM != null)
            {
                // The parent's Id is checked against trackedElements before recursing, so a parent
                // already traced is not entered again and cycles stop.
                if (!trackedElements.Contains(parentElementVM.Id.ToString()))
                {
                    parentElementVM.OnTraceForward(trackedElements);
                }
            }
        }

        public override void OnTraceBackward(List<string> trackedElements)
        {
            // This mirrors forward tracing, but queries GetConnectors with true for the backward
            // direction.
            if (GetConnectors(true).Any())
            {
                base.OnTraceBackward(trackedElements);
                return;
            }

            VisualElementVM parentElementVM = ParentVM as VisualElementVM;

            if (parentElementVM != null)
            {
                if (!trackedElements.Contains(parentElementVM.Id.ToString()))
                {
                    parentElementVM.OnTraceBackward(trackedElements);
                }
            }
        }
    }
}
