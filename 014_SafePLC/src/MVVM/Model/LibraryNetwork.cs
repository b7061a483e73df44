/*
 * Library element for a network that stores a kind and a connection type and, when instantiated,
 * always produces a NetworkM from them.
 */
using System;
using System.Windows;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel;


namespace SafePLC.MVVM.Model
{
    class LibraryNetwork : LibraryLogicalElement
    {
        #region Properties

        /// <summary>
        /// Element of kind: Standard or Safety
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// Connection type of network: ProfiSafe9.5, ProfiSafe2.5, Bluetooth, RF
        /// </summary>
        public string ConnectionType { get; set; }

        #endregion

        #region ctor

        public LibraryNetwork()
            : base()
        {
           
        }

        #endregion

        #region Methods



        /// <summary>
        /// Replaces the base class's choice by type, so every instance is a NetworkM carrying
        /// Version, Kind and ConnectionType. visualData, logicalParent and activeMaster are not
        /// used.
        /// </summary>
        protected override ObjectM CreateInstance(VisualData visualData, ElementData elementData, ObjectM logicalParent, LogicalDeviceVM activeMaster)
        {
            return new NetworkM(Version, Kind, ConnectionType, elementData);
        }
        #endregion
    }
}
