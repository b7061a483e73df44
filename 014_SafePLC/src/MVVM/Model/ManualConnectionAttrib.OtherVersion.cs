/*
 * Defines a connection attribute that adds nothing to BaseObjAttrib except a Clone override with
 * its own type. Cloning is delegated to the base implementation with the same CloneMgr, and the
 * result is cast back to ManualConnectionAttrib.
 */
using System.Runtime.Serialization;
using System.Security.Policy;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.Model.Library.AttribXml;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.PEExport;
using SafePLC.MVVM.PEImport;
using SafePLC.MVVM.Renderers;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.ObjectsPropertyGrid;
using SafePLC.MVVM.ViewModel.Document.ObjectsPropertyGrid.MultiselectToolbar;
using SafePLC.XmlLoaders.Parsers;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// IsReference = false makes the data contract serializer write each reference to a shared
    /// instance as a separate copy instead of preserving object identity.
    /// </summary>
    [DataContract(IsReference = false)]
    internal class ManualConnectionAttrib : BaseObjAttrib
    {
        #region IRCloneable implementation

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            // If base.Clone returned an object of another runtime type, this cast would throw
            // InvalidCastException.
            return (ManualConnectionAttrib) base.Clone(mgr);
        }

        #endregion
    }
}
