/*
 * Keeps a list of ConnectionVM objects matching the connections of a ConnectionManagerM.
 * Synchronize runs when the manager is loaded and on every property change of the model. It
 * destroys and removes view models whose connection has left the model, creates missing ones with
 * a back reference to this manager, then calls Synchronize(false) on each. The manager itself can
 * never be selected or deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core;
using System.ComponentModel;
using System.Collections;

namespace SafePLC.MVVM.ViewModel.Document
{
    internal class ConnectionManagerVM : ObjectVM
    {
        UndoObservableCollection<ConnectionVM> _connectionsVM = new UndoObservableCollection<ConnectionVM>();

        public ConnectionManagerVM(ConnectionManagerM conMgr, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
            : base(conMgr, modelToViewModelMap)
        {
            conMgr.PropertyChanged += OnModelPropertyChanged;
        }

        public ConnectionManagerM ModelAsConnectionManager
        {
            get { return Model as ConnectionManagerM; }
        }

        public UndoObservableCollection<ConnectionVM> ConnectionsVM
        {
            get { return _connectionsVM; }
        }

        public int ZIndex
        {
            get { return 4; }
        }

        public ConnectionVM GetConnectionVM(ConnectionM connection)
        {
            // Returns null when no view model wraps the given connection.
            return _connectionsVM.Where(iter => iter.ModelAsConnectionM == connection).FirstOrDefault();
        }

        public bool CreateConnection(VisualConnectorVM con1, VisualConnectorVM con2)
        {
            // Success means the model returned a connection object rather than null.
            return ((ConnectionManagerM)Model).CreateConnection(con1.ModelAsConnector, con2.ModelAsConnector) != null;
        }

        public void Synchronize()
        {
            IEnumerable<ConnectionM> modelConnections = ModelAsConnectionManager.Connections;
            // ToList takes a snapshot, because the loop removes items from the same collection it
            // filters.
            foreach (ConnectionVM conVM in _connectionsVM.Where(iter => !modelConnections.Contains(iter.ModelAsConnectionM)).ToList())
            {
                conVM.Destroy();
                _connectionsVM.Remove(conVM);
            }

            foreach (ConnectionM conM in modelConnections)
            {
                ConnectionVM conVM = _connectionsVM.Where(obj => obj.Model == conM).FirstOrDefault();
                if (conVM == null)
                {
                    conVM = new ConnectionVM(conM);
                    // The back reference is set before the view model is added, so it is in place
                    // when the collection is observed.
                    conVM.ConnectionManagerVM = this;
                    _connectionsVM.Add(conVM);
                }

                conVM.Synchronize(false);
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            Synchronize();
        }

        protected void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Synchronize();
        }

        #region Implementazione IVisualElementVM

        public override bool IsSelected
        {
            get { return false; }
            // Assignments are ignored, so the getter always reports false.
            set { }
        }

        #endregion

        #region ObjectVM Member

        public override ImageSource Icon
        {
            get { return null; }
        }

        public override string DefaultNameIDS
        {
            get { return "IDS_ConnectionManager"; }
        }

        public override bool CanBeDeletedByUser
        {
            get { return false; }
        }

        public override bool CanBeDeleted
        {
            get { return false; }
        }
        #endregion
    }
}
