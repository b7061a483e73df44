using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// The title block shown on each sheet: the project data of its logical title (name, date, file)
    /// and the name of the sheet it stands on.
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
        }
    }
}
