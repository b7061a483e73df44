/*
 * Holds the resource checker for the logical tree; cloning passes it through the same clone
 * manager as the rest of the tree rather than sharing the original's checker.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.MVVM.Model.ResourceChecker;

namespace SafePLC.MVVM.Model
{
    /// <summary>The logical hierarchy tree.</summary>
    [DataContract(IsReference = false)]
    class LogicalTreeM : ObjectM
    {
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            var theClone = (LogicalTreeM)base.Clone(mgr);
            theClone._resourceChecker = (ResourceCheckerM)mgr.Clone(_resourceChecker);
            return theClone;
        }


        #region Fields

        /// <summary>
        /// Created by the initializer on construction; a loaded tree holds the serialized checker.
        /// </summary>
        [DataMember] private ResourceCheckerM _resourceChecker = new ResourceCheckerM();

        #endregion

        #region Constructor

        public LogicalTreeM()
        {
        }

        #endregion

        /// <summary>
        /// Read-only; the instance is replaced only in Clone.
        /// </summary>
        public ResourceCheckerM ResourceChecker
        {
            get { return _resourceChecker; }
        }
    }
}
