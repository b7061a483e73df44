using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// The title block shown on each sheet: the project data of its logical title (name, date, file)
    /// and the data of the sheet it stands on (name, number, count).
    /// </summary>
    class VisualTitleItemVM : VisualItemVM
    {
        public VisualTitleItemVM(VisualTitleItemM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
            : base(model, modelToViewModelMap, isPreview)
        {
        }

        public VisualTitleItemM ModelAsVisualTitleItemM { get { return Model as VisualTitleItemM; } }

        private LogicalTitleVM LogicalTitle { get { return LogicalElementVM as LogicalTitleVM; } }

        private SheetVM Sheet { get { return ParentVM as SheetVM; } }

        public string ProjectName { get { return LogicalTitle?.ProjectName; } }

        public DateTime? Date { get { return LogicalTitle?.Date; } }

        public string FilePath { get { return LogicalTitle?.FilePath; } }

        public string SheetName { get { return Sheet?.Name; } }

        /// <summary>1-based number of the sheet within its scheme; 0 when not on a sheet.</summary>
        public int SheetNumber
        {
            get
            {
                SheetVM sheet = Sheet;
                if (sheet == null || sheet.ParentVM == null) return 0;
                return sheet.ParentVM.ChildrenVMReadOnly.OfType<SheetVM>().ToList().IndexOf(sheet) + 1;
            }
        }

        public int SheetCount
        {
            get
            {
                SheetVM sheet = Sheet;
                return (sheet == null || sheet.ParentVM == null) ? 0 : sheet.ParentVM.ChildrenVMReadOnly.OfType<SheetVM>().Count();
            }
        }

        public FontFamily FontFamily { get { return ModelAsVisualTitleItemM.FontFamily; } }

        public double FontSize { get { return ModelAsVisualTitleItemM.FontSize; } }

        public FontWeight FontWeight { get { return ModelAsVisualTitleItemM.FontWeight; } }

        public Color TextColor { get { return ModelAsVisualTitleItemM.TextColor; } }

        public Color BackgroundColor { get { return ModelAsVisualTitleItemM.BackgroundColor; } }

        /// <summary>
        /// Refreshes what the title takes from its sheet and its logical title (after a sheet was
        /// renamed, added or removed, or the document was saved).
        /// </summary>
        public void SetPropertiesFromParent()
        {
            RaisePropertyChanged("ProjectName");
            RaisePropertyChanged("Date");
            RaisePropertyChanged("FilePath");
            RaisePropertyChanged("SheetName");
            RaisePropertyChanged("SheetNumber");
            RaisePropertyChanged("SheetCount");
        }
    }
}
