/*
 * Library category whose only added member is a settable XML string.
 */
namespace SafePLC.MVVM.Model.Library.Categories
{
    internal class DiagnosisTabCategory : BaseCategory
    {
        public string Xml { get; set; }
    }
}
