/*
 * Holds the resource checker for the logical tree; cloning passes it through the clone manager so
 * the copy does not share the original's checker.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.ResourceChecker;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class LogicalTreeM : ObjectM
    {
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            LogicalTreeM logTreeM = (LogicalTreeM)base.Clone(mgr);
            logTreeM._resourceChecker = (ResourceCheckerM)mgr.Clone(_resourceChecker);
            return logTreeM;
        }

        public ResourceCheckerM ResourceChecker
        {
            get
            {
                return _resourceChecker;
            }
        }

        /// <summary>
        /// Created with the tree and serialized with it.
        /// </summary>
        [DataMember]
        private ResourceCheckerM _resourceChecker = new ResourceCheckerM();
    }
}
