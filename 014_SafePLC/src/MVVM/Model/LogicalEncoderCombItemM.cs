/*
 * Logical item model with an undo-tracked axis number. When its logical type is ProfileBlock, it
 * publishes profile data to the MainVM singleton before saving. BeforeSave first runs the base
 * step, then registers the profile's library path, sibling icon and code.xml paths, encoder
 * properties from a LogicalDeviceM parent and each child's path. It then links the profile to a
 * functional path and lists the profile under its matching slave.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using Clipboard = System.Windows.Clipboard;
using System.IO;
using MessageBox = System.Windows.Forms.MessageBox;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalEncoderCombItemM : LogicalItemM
    {

        public LogicalEncoderCombItemM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType) { }

        public override void BeforeSave()
        {
            base.BeforeSave();

            // Equals is ordinal and case-sensitive, so any other type string skips all
            // registration. A null InstanceLogicalType would throw NullReferenceException.
            if (InstanceLogicalType.Equals("ProfileBlock"))
            {
                string profileId = LibraryLogElement.Id;
                string profilePath = LibraryLogElement.Path;
                string functionalPath = "";

                MainVM.Singleton.AddToProfilesLibrary(profileId, profilePath);

                // Sibling paths are built from the profile file's directory. Example: Path
                // Lib\Enc\p.xml with LibraryIcon icon.png registers Lib\Enc\icon.png under id_img
                // and Lib\Enc\code.xml under id_code.
                MainVM.Singleton.AddToProfilesLibrary(profileId + "_img", Path.GetDirectoryName(LibraryLogElement.Path) + "\\" + LibraryLogElement.LibraryIcon);
                MainVM.Singleton.AddToProfilesLibrary(profileId + "_code", Path.GetDirectoryName(LibraryLogElement.Path) + "\\code.xml");

                if (ParentM is LogicalDeviceM)
                {
                    MainVM.Singleton.AddToProfilesProperties(profileId, ((LogicalDeviceM)ParentM).GetEncoderProperties(profileId));
                }

                // Every child's Id and Path are registered, while functionalPath is overwritten on
                // each pass.
                foreach (LibraryObject logicalItem in LibraryLogElement.Children)
                {
                    functionalPath = logicalItem.Path;
                    MainVM.Singleton.AddToProfilesLibrary(logicalItem.Id, logicalItem.Path);
                }

                // functionalPath is the last child's path, or the empty string when the library
                // element has no children.
                MainVM.Singleton.AddProfileAndFunctional(profilePath, functionalPath);

                // Possibility to match ProfileId with Slave device
                string slaveName = MainVM.Singleton.GetSlavePathByProfileId(profileId);
                if (slaveName != null)
                {
                    // A slave seen for the first time gets a new one-element list. Otherwise the
                    // id is appended, even if it is already in the list.
                    if (MainVM.Singleton.ProfilesInSlavesLibrary.ContainsKey(slaveName))
                    {
                        MainVM.Singleton.ProfilesInSlavesLibrary[slaveName].Add(profileId);
                    }
                    else
                    {
                        List<string> profileIds = new List<string>();
                        profileIds.Add(profileId);
                        MainVM.Singleton.ProfilesInSlavesLibrary.Add(slaveName, profileIds);
                    }
                }
            }
        }

        #region private attributes

        /// <summary>
        /// New instances start at -1. The value has no range check.
        /// </summary>
        [DataMember]
        private int _axisNumber = -1;

        #endregion

        #region public accessors

        public int AxisNumber
        {
            get { return _axisNumber; }
            set
            {
                // Equal values exit before Undo.OnChangingField, so no undo step is recorded.
                if (_axisNumber == value)
                {
                    return;
                }

                Undo.OnChangingField(this, "_axisNumber", _axisNumber, value, true, true);
                _axisNumber = value;
                
            }
        }

        #endregion
    }
}
