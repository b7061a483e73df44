/*
 * Holds the users for export, each with a generated GUID, a name and a password, in an undo-aware
 * collection that is serialized through DataContract. The Name and Password setters open an undo
 * step and report the old and new field values to Undo before they assign. A value equal to the
 * current one returns early, so it records no undo step.
 */
using System;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model.Document.Export
{
    [DataContract]
    internal class ExportUserM
    {
        private string _name;
        private string _password;

        [DataMember]
        public string Guid { get; private set; }

        [DataMember]
        public string Password
        {
            get { return _password; }
            set
            {
                if (value == _password) { return; }

                Undo.NewUndoCommand("IDS_Undo_Change_Export_User_Password");
                // The string names the backing field _password; keep it matching if the field is
                // renamed.
                Undo.OnChangingField(this, "_password", _password, value);

                _password = value;
            }
        }

        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                // Semicolons are removed before the comparison, so setting "a;b" while the name is
                // "ab" is a no-op and records no undo step.
                value = value.Replace(";", "");

                if (value == _name) { return; }

                Undo.NewUndoCommand("IDS_Undo_Change_Export_User_Name");
                Undo.OnChangingField(this, "_name", _name, value);

                _name = value;
            }
        }

        public ExportUserM()
        {
            // The fields are set directly instead of through the setters, so creating a user
            // records no undo step. DataContract deserialization does not run this constructor, so
            // loaded users keep their stored Guid.
            Guid = System.Guid.NewGuid().ToString();
            _name = LocalizationMgr.GetString("IDS_Export_User_Name");
            _password = "123456";
        }
    }

    [DataContract]
    internal class ExportUsersRepositoryM
    {
        [DataMember]
        public UndoObservableCollection<ExportUserM> UsersM { get; set; }

        public ExportUsersRepositoryM()
        {
            UsersM = new UndoObservableCollection<ExportUserM>();
        }
    }
}
