/*
 * Keeps a map from original objects to their clones, so that a graph of ICloneableObj copies each
 * object only once after its pair is registered. Clone first looks up the map and then applies the
 * optional filter. Otherwise it calls the object's own Clone with this manager while undo
 * recording is off, so nested calls share one map. Clone never writes the map itself, and entries
 * appear only through AddMap.
 */
using SafePLC.Core.UndoFw;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.Core
{
    internal class CloneMgr
    {
        /// <summary>
        /// This map is the only shared state: ClonedObjs copies its values and MapOld2New hands out
        /// the live dictionary.
        /// </summary>
        protected Dictionary<ICloneableObj, ICloneableObj> _mapOld2New = new Dictionary<ICloneableObj, ICloneableObj>(); 
        protected Predicate<ICloneableObj> _cloneFilter = null;
        protected bool _returnNullIfFiltered = true;

        #region Constructor
        [System.Diagnostics.DebuggerStepThrough]
        public CloneMgr(Predicate<ICloneableObj> cloneFilter = null, bool returnNullIfFiltered = true)
        {
            CloneFilter = cloneFilter;
            _returnNullIfFiltered = returnNullIfFiltered;
        }
        #endregion // Constructor

        #region Public Properties
        public Predicate<ICloneableObj> CloneFilter
        {
            set { _cloneFilter = value; }
        }

        public bool ReturnNullIfFiltered
        {
            set { _returnNullIfFiltered = value; }
        }

        public List<ICloneableObj> ClonedObjs
        {
            get { return _mapOld2New.Values.ToList(); }
        }

        public Dictionary<ICloneableObj, ICloneableObj> MapOld2New
        {
            get { return _mapOld2New; }
        }
        #endregion //Public Properties

        #region Public Methods
        public void AddMap(ICloneableObj oldObj, ICloneableObj newObj)
        {
            // The first mapping for an original wins, and a later AddMap for the same original is
            // ignored.
            if (CloneOf(oldObj) == null)
                _mapOld2New.Add(oldObj, newObj);
        }
        public ICloneableObj CloneOf(ICloneableObj oldObj)
        {
            if (oldObj == null)
                return null;

            ICloneableObj retObj = null;
            _mapOld2New.TryGetValue(oldObj, out retObj);
            return retObj;
        }
        public ICloneableObj Clone(ICloneableObj oldObj)
        {
            if (oldObj == null)
                return null;

            ICloneableObj retObj;
            retObj = CloneOf(oldObj);
            if (retObj != null)
                return retObj;

            // An object that already has a clone was returned above, so the filter only decides
            // objects not yet mapped. With ReturnNullIfFiltered false, a rejected original is
            // shared unchanged by the copy.
            if (_cloneFilter != null && !_cloneFilter(oldObj))
            {
                if (_returnNullIfFiltered)
                    return null;
                else
                   return oldObj;
            }

            // Restoring the saved flag instead of setting true keeps a nested Clone from switching
            // undo back on partway through the copy.
            bool oldIsUndoEnabled = UndoRoot.Current.IsUndoEnabled;
            UndoRoot.Current.IsUndoEnabled = false;
            retObj = oldObj.Clone(this);
            UndoRoot.Current.IsUndoEnabled = oldIsUndoEnabled;

            return retObj;
        }

        #endregion // Public Methods
    }
}
