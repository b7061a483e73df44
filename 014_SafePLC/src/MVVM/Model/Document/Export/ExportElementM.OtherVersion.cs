/*
 * Declares an export element as a serializable element object that adds nothing to its base beyond
 * passing the version and element data through.
 */
using System.Runtime.Serialization;
using SafePLC.MVVM.Model.Document.Base;
using SafePLC.MVVM.Model.Document.Properties;
using SafePLC.MVVM.Model.WorkSpaceObjects.Projects.Reports;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.MVVM.Model.Document.Export
{
    [DataContract]
    class ExportElementM : ElementObjectM
    {
        public ExportElementM(int version, ElementData elementData) : base(version, elementData) { }
    }
}
