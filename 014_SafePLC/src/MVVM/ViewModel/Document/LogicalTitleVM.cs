using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// ViewModel of <see cref="LogicalTitleM"/>.
    /// </summary>
    internal class LogicalTitleVM : LogicalElementVM
    {
        #region Public Properties

        /// <summary>
        /// Model of visual pattern.
        /// </summary>
        public VisualTitleItemM VisualChildPatternM
        {
            get { return ModelAsLogicalTitleM.VisualChildPattern; }
        }

        /// <summary>
        /// Project name.
        /// </summary>
        public string ProjectName
        {
            get { return ModelAsLogicalTitleM.ProjectName; }
            set
            {
                ModelAsLogicalTitleM.ProjectName = value;
                // Each setter writes the model and then notifies every visual item so the title on
                // each sheet shows the new value. The same pattern is used for Date and FilePath.
                foreach (VisualElementVM vis in VisualElementsVM)
                {
                    vis.RaisePropertyChangedPublic("ProjectName");
                }
            }
        }

        /// <summary>
        /// Project timestamp.
        /// </summary>
        public DateTime? Date
        {
            get { return ModelAsLogicalTitleM.Date; }
            set
            {
                ModelAsLogicalTitleM.Date = value;
                foreach (VisualElementVM vis in VisualElementsVM)
                {
                    vis.RaisePropertyChangedPublic("Date");
                }
            }
        }

        /// <summary>
        /// Full path to saved project file.
        /// </summary>
        public string FilePath
        {
            get { return ModelAsLogicalTitleM.FilePath; }
            set
            {
                ModelAsLogicalTitleM.FilePath = value;
                foreach (VisualElementVM vis in VisualElementsVM)
                {
                    vis.RaisePropertyChangedPublic("FilePath");
                }
            }
        }

        /// <summary>
        /// Model as <see cref="LogicalTitleM"/>.
        /// </summary>
        public LogicalTitleM ModelAsLogicalTitleM
        {
            get { return (LogicalTitleM)Model; }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="model">Model of this ViewModel.</param>
        /// <param name="modelToViewModelMap">Dictionary with mapping all models to their viewModels.</param>
        /// <param name="isPreview">If <c>true</c>, instance of this class is just used for preview of complete solution content.</param>
        public LogicalTitleVM(LogicalElementM model,
            Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
            : base(model, modelToViewModelMap, isPreview)
        { }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Sets current visual pattern to desired ViewModel.
        /// </summary>
        /// <param name="patternVM">VisualVM to serve as visual pattern for creation of VisualVMs.</param>
        public void SetVisualChildPattern(VisualTitleItemVM patternVM)
        {
            // The pattern view model is taken out of its element's visual items, and only a clone
            // of its model is kept as the pattern.
            if (patternVM.LogicalElementVM.VisualItemsVM.Contains(patternVM))
            {
                patternVM.LogicalElementVM.RemoveVisualChild(patternVM);
            }
            var cloneMgr = new CloneMgr(null, true);
            ModelAsLogicalTitleM.VisualChildPattern = (VisualTitleItemM)cloneMgr.Clone(patternVM.Model);
        }
        /// <summary>
        /// Inserts visual title items into sheets.
        /// </summary>
        /// <param name="docVM">DocumentVM where to find sheets to be filled with visual titles.</param>
        /// <param name="onlyIntoTheseSheets">If given, only into these sheets visual titles are attached. Otherwise it is attached into all sheets rooted to given DocumentVM.</param>
        public void InsertVisualsIntoSheets(DocumentVM docVM, IEnumerable<SheetVM> onlyIntoTheseSheets = null)
        {
            if (docVM == null)
            {
                return;
            }
            // Without a pattern there is nothing to clone, so no sheet is changed.
            if (VisualChildPatternM != null)
            {
                var sheetsWhereToInsert = new List<SheetVM>();
                if (onlyIntoTheseSheets != null)
                {
                    sheetsWhereToInsert = onlyIntoTheseSheets.ToList();
                }
                else
                {
                    // By default every sheet found one level below the visual tree's children is a
                    // target.
                    foreach (ObjectVM child in docVM.VisualTreeVM.ChildrenVMReadOnly)
                    {
                        sheetsWhereToInsert.AddRange(child.ChildrenVMReadOnly.OfType<SheetVM>());
                    }
                }
                foreach (SheetVM sheet in sheetsWhereToInsert)
                {
                    // A sheet that already holds a title item is skipped, so repeated calls do not
                    // stack titles.
                    if (!(sheet.ChildrenVMReadOnly.OfType<VisualTitleItemVM>().Any()))
                    {
                        // Each sheet gets its own clone of the pattern, registered as a visual
                        // child of this element.
                        VisualTitleItemVM newChild = GetNewVisualChild();
                        sheet.RefreshVisualTitle(newChild);
                    }
                }
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Called when ViewModel has been attached to the parent ViewModel,
        /// but only when processed in the <see cref="ObjectVM.AttachChild"/> method.
        /// </summary>
        protected override void OnAttachedToParent()
        {
            base.OnAttachedToParent();

            DocumentVM docVM = RootDocument;
            if (docVM != null)
            {
                // The title takes the document's name, saved date and file path when it is
                // attached, so a new title shows the current project.
                ProjectName = docVM.Name;
                Date = docVM.SavedOnDate;
                FilePath = docVM.SavedToFileFullPath;
            }
        }

        /// <summary>
        /// Called after the object is pasted.
        /// </summary>
        public override void OnPasted()
        {
            base.OnPasted();
            DocumentVM docVM = RootDocument;
            if (docVM != null)
            {
                // A pasted title has no visual items on the sheets yet, so they are created for
                // every sheet of the document that lacks a title.
                InsertVisualsIntoSheets(docVM);
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Gets clone of current visual pattern ViewModel. If no visual pattern is defined, return <c>null</c>.
        /// </summary>
        /// <returns>Clone of visual pattern.</returns>
        private VisualTitleItemVM GetNewVisualChild()
        {
            if (VisualChildPatternM == null)
            {
                return null;
            }
            var cloneMgr = new CloneMgr(null, true);
            // The clone gets a fresh, empty model-to-view-model map, so it never reuses view
            // models of the pattern. The argument false means it is not a preview.
            var ret = new VisualTitleItemVM(cloneMgr.Clone(VisualChildPatternM) as VisualTitleItemM, new Dictionary<ICloneableObj, IObjectVM>(), false);
            // false is passed because this is not an array child item, so array child numbers are
            // not fixed.
            ret.UpdateProperties(false);
            AddVisualChild(ret);
            return ret;
        }

        #endregion Private Methods
    }
}
