/*
 * Wraps one export user model for binding. The name and password are forwarded to the model with a
 * change notification, and the identifier is read-only.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document.Export;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.ViewModel.Document.Export
{
    internal class ExportUserVM : ViewModelUndo
    {
        public ExportUserM Model { get; private set; }
        public string Name
        {
            get { return Model.Name; }
            set
            {

                // Every semicolon is removed before the model is updated, so "a;b" is stored as
                // "ab".
                value = value.Replace(";", "");
                Model.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Guid
        {
			get { return Model.Guid; }
        }

        public string Password
        {
            get { return Model.Password; }
            set
            {
                Model.Password = value; 
                RaisePropertyChanged("Password");
            }
        }

        public ExportUserVM(ExportUserM model)
        {
            Model = model;
        }
    }
}
