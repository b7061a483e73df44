using System.Collections.Generic;
using System.Drawing;
using System.Windows;

using SafePLC.Core.Utilities.UserRights;
using SafePLC.MVVM.View;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command for show small set user rights dialog.
    /// </summary>
    internal sealed class ShowSmallUserRightsDialogCommand : BaseCommand
    {
        #region <constructors>
        /// <summary>
        /// Constructor
        /// </summary>
        public ShowSmallUserRightsDialogCommand()
        {
            this.UseWaitCursor = false;
        }
        #endregion
		/// <summary>
		/// Opens the dialog on a snapshot of the document's groups and, when the dialog returns
		/// false, writes the saved user rights back. The current user is restored on close whether
		/// or not changes were kept.
		/// </summary>
		protected override bool OnExecute(object parameter)
		{
            SmallUserRightsDialogV view = new SmallUserRightsDialogV();
            MVVM.ViewModel.SmallUserRightsDialogVM vm = new SmallUserRightsDialogVM(ActiveSheet.SelectedVisualElements);
            view.DataContext = vm;

            System.Windows.Window window = SafePlcApi.Current.WindowProvider.GetWindow();
            window.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            window.ShowInTaskbar = false;
            window.Title = "User Rights Dialog";
            window.Icon = Branding.Icon_User_Lock_16;
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.Content = view;


            // Сохраняем текущего пользователя, который повешен на документ
            // После закрытия окна он сбросится
            User userTemp = MainVM.CurrentUser;
            // The handler runs on every close, so the document user is reset even after the dialog
            // is accepted.
            window.Closed += (sender, args) => { MainVM.CurrentUser = userTemp; };

            // Сохраняем копию изначальных группы и пользователей
            List<UserGroup> userGroupsTemp = ActiveDocument.ModelAsDocumentM.UserGroups.ConvertAll(t => new UserGroup(t, true));
            
            // ShowDialog blocks until the window closes, so the Closed handler has already
            // restored the user when this check runs.
            if (window.ShowDialog() == false)
            {
                // Возвращаем изначальную группу и пользователей в выбранных элементах
                // Так как мы передали владельцем этому окну, то оно блокирует основное и мы в любом случае попадем сюда
                // Вышеприведенное справедливо при вызове в максимально одном экземпляре

                List<UserGroup> userGroups = ActiveDocument.ModelAsDocumentM.UserGroups;
                // The restore pairs groups and users by index, so it only holds while the dialog
                // adds, removes and reorders no groups or users.
                for (int i = 0; i < userGroups.Count; i++)
                {
                    UserGroup group = userGroups[i];
                    UserGroup userGroupTemp = userGroupsTemp[i];

                    for (int j = 0; j < group.UserList.Count; j++)
                    {
                        group.UserList[j].SetUserRights(userGroupTemp.UserList[j].UserRights);
                    }

                    // Raised once per group, so an empty group list raises nothing.
                    ActiveDocument.RaisePropertyChangedPublic("CanRead");
                    ActiveDocument.RaisePropertyChangedPublic("CanWrite");
                    ActiveDocument.RaisePropertyChangedPublic("CanLink");
                }
            }

            return true;
        }
    }
}
