/*
 * Implements IUserManagementService on top of userdatabase.xml, kept beside the executing assembly
 * and read and written through XorStream. Users and groups are parsed from the Users and Groups
 * elements on every request, so nothing is cached between calls. Login and change dialogs run
 * modally in windows taken from an IWindowProvider. Their outcome is saved with ChangeUser, which
 * also stamps this machine's network address on the edited user and clears it on the others.
 * LoadLastLoggedInUser later uses that address to restore the user, and each change of user goes
 * through OnUserChanged, which updates CurrentUser before raising UserChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using SafePLCBase.Interfaces;
using UserManagementAPI;
using System.Xml;
using System.Windows.Interop;
using ZipLib;

namespace UserManagementService
{
    public class SampleUserManagementService : IUserManagementService
    {
        public SampleUserManagementService()
        {
            CanChangeUserManually = false;
            CanChangeSettings = true;
            // Starts with the first stored user, or null when the database is empty or unreadable;
            // no UserChanged event is raised here.
            CurrentUser = GetUserList().FirstOrDefault();
        }

        public event EventHandler<UserChangedEventArgs> UserChanged;

        public bool CanChangeUserManually { get; private set; }

        public bool CanChangeSettings { get; private set; }

        public UserDefinition CurrentUser { get; private set; }

        public IEnumerable<UserDefinition> GetUserList()
        {
            XmlDocument xmlDoc = LoadEncryptedXml("userdatabase.xml");

            if (xmlDoc == null)
                return new List<UserDefinition>();

            // Index 1 skips the document's first child node and takes the second as the root,
            // whose Users element holds one element per user.
            XmlNode rootNode = xmlDoc.ChildNodes[1].SelectSingleNode("Users");

            var userList = new List<UserDefinition>(rootNode.ChildNodes.Count);
            foreach (XmlNode user in rootNode.ChildNodes)
            {
                // Nodes without attributes, such as text or comment nodes, are skipped; each user
                // element must carry Name, Group and Password, while a missing MAC becomes an
                // empty string.
                if (user.Attributes != null)
                {
                    var name = user.Attributes["Name"].Value;
                    var group = user.Attributes["Group"].Value;
                    var password = user.Attributes["Password"].Value;
                    var mac = user.Attributes["MAC"] == null ? "" : user.Attributes["MAC"].Value;
                    userList.Add(new UserDefinition(name, group, password, mac));
                }
            }
            return userList;
        }

        /// <summary>
        /// Rewrites the whole file: the element whose Name equals oldUser.Name gets the new
        /// password, the new name and this machine's address as MAC. Every other user's MAC is set
        /// to empty, so after the save only entries named like oldUser carry an address.
        /// </summary>
        private void ChangeUser(UserDefinition oldUser, UserDefinition newUser)
        {
            XmlDocument xmlDoc = LoadEncryptedXml("userdatabase.xml");

            XmlNode rootNode = xmlDoc.ChildNodes[1].SelectSingleNode("Users");
            foreach (XmlNode user in rootNode.ChildNodes)
            {
                if (user.Attributes != null)
                {
                    if (user.Attributes["Name"].Value == oldUser.Name)
                    {
                        user.Attributes["Password"].Value = newUser.Password;
                        user.Attributes["Name"].Value = newUser.Name;
                        ((XmlElement) user).SetAttribute("MAC", getMAC());
                    }
                    else
                    {
                        ((XmlElement)user).SetAttribute("MAC", "");
                    }
                }
            }

            SaveEncryptedXml("userdatabase.xml", xmlDoc);
        }

        /// <summary>
        /// Sets the new password of the user whose name and old password match; without such a
        /// user nothing changes.
        /// </summary>
        public void ChangePassword(string name, string oldPassword, string newPassword)
        {
            // The old password must match as stored; a wrong name or password returns quietly
            // without touching the file or raising UserChanged.
            var user = GetUserList().FirstOrDefault(u => u.Name == name && u.Password == oldPassword);
            if (user == null)
                return;

            var newUser = new UserDefinition(user.Name, user.GroupName, newPassword);
            ChangeUser(user, newUser);
            OnUserChanged(new UserChangedEventArgs(newUser));
        }

        public IEnumerable<GroupDefinition> GetGroupList()
        {
            XmlDocument xmlDoc = LoadEncryptedXml("userdatabase.xml");

            if (xmlDoc == null)
                return new List<GroupDefinition>();

            XmlNode rootNode = xmlDoc.ChildNodes[1].SelectSingleNode("Groups");
            
            var groupList = new List<GroupDefinition>(rootNode.ChildNodes.Count);
            // Same layout as the Users element; CanRead, CanWrite and CanLink go through
            // bool.Parse, so each must read true or false (in any letter case), or a
            // FormatException is thrown.
            foreach (XmlNode user in rootNode.ChildNodes)
            {
                if (user.Attributes != null)
                {
                    var name = user.Attributes["Name"].Value;
                    var canRead = bool.Parse(user.Attributes["CanRead"].Value);
                    var canWrite = bool.Parse(user.Attributes["CanWrite"].Value);
                    var canLink = bool.Parse(user.Attributes["CanLink"].Value);
                    groupList.Add(new GroupDefinition(name, canRead, canWrite, canLink));
                }
            }
            return groupList;
        }

        public void ShowLoginDialog(IWindowProvider windowProvider)
        {
            var dialogWindow = windowProvider.GetWindow();
            dialogWindow.Owner = Application.Current.MainWindow;
            dialogWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
            dialogWindow.ShowInTaskbar = false;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;
            dialogWindow.Title = "Login dialog";
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            
            var dialog = new LoginDialog() { UserList = GetUserList() };
            dialogWindow.Content = dialog;
            bool? result = dialogWindow.ShowDialog();
            if (result != null && (bool) result)
            {
                UserDefinition newUser = dialog.CurrentUser;
                // The change-password button marks DataContext with this string. That path opens
                // the change dialog for the logged-in user and then starts a fresh login round,
                // which reads the updated file.
                if (dialog.DataContext != null && dialog.DataContext.Equals("newPassword"))
                {
                    ShowChangePasswordDialog(windowProvider, newUser);
                    ShowLoginDialog(windowProvider);
                }
                else
                {
                    // Passing the same user twice changes no name or password; it only stamps this
                    // machine's address on that user, which LoadLastLoggedInUser relies on.
                    ChangeUser(newUser, newUser);
                    OnUserChanged(new UserChangedEventArgs(newUser));
                }
            }
            else
            {
                // Cancelling or closing the dialog logs out: CurrentUser becomes null and
                // subscribers receive a null NewUser.
                OnUserChanged(new UserChangedEventArgs(null));
            }
        }

        public void LoadLastLoggedInUser()
        {
            var userList = GetUserList();
            foreach (UserDefinition user in userList)
            {
                // Raises UserChanged for every entry whose MAC equals this machine's address;
                // because ChangeUser clears the other entries, normally one user matches, and when
                // none does no event is raised.
                if(user.MAC.Equals(getMAC()))
                {
                    OnUserChanged(new UserChangedEventArgs(user));
                }
            }
        }

        private void ShowChangePasswordDialog(IWindowProvider windowProvider, UserDefinition currentUser)
        {
            var dialogWindow = windowProvider.GetWindow();
            dialogWindow.Owner = Application.Current.MainWindow;
            dialogWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
            dialogWindow.ShowInTaskbar = false;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;
            dialogWindow.Title = "Change ID / password";
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var dialog = new ChangePasswordDialog() { UserList = GetUserList(), CurrentUser = currentUser };
            dialogWindow.Content = dialog;
            bool? result = dialogWindow.ShowDialog();
            if (result != null && (bool)result)
            {
                var newUser = dialog.CurrentUser;
                // The change is saved under the name the user had before, and a confirmation is
                // shown before subscribers learn of the new user.
                ChangeUser(currentUser, newUser);
                ShowNotificationDialog(windowProvider);
                OnUserChanged(new UserChangedEventArgs(newUser));
            }
        }

        private void ShowNotificationDialog(IWindowProvider windowProvider)
        {
            var dialogWindow = windowProvider.GetWindow();
            dialogWindow.Owner = Application.Current.MainWindow;
            dialogWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
            dialogWindow.ShowInTaskbar = false;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;
            dialogWindow.Title = "Change ID / password";
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var dialog = new Notification();
            dialogWindow.Content = dialog;
            dialogWindow.ShowDialog();
        }

        public void ShowSettingsDialog(IWindowProvider windowProvider)
        {
            var dialogWindow = windowProvider.GetWindow();
            dialogWindow.Owner = Application.Current.MainWindow;
            dialogWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
            dialogWindow.ShowInTaskbar = false;
            dialogWindow.SizeToContent = SizeToContent.WidthAndHeight;
            dialogWindow.Title = "Settings";
            dialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            
            var dialog = new SettingsDialog() { CanChangeUser = CanChangeUserManually };
            dialogWindow.Content = dialog;
            bool? result = dialogWindow.ShowDialog();
            if (result != null && (bool)result)
            {
                // Only an OK result copies the setting back; cancelling keeps the previous value.
                CanChangeUserManually = dialog.CanChangeUser;
            }
        }

        private void OnUserChanged(UserChangedEventArgs e)
        {
            // CurrentUser is set before raising, so handlers that read it see the new user.
            CurrentUser = e.NewUser;
            if (UserChanged != null) UserChanged(this, e);
        }

        private XmlDocument LoadXml(string filename)
        {
            var doc = new XmlDocument();
            // Resolves the file next to the executing assembly; FileMode.Open throws if it does
            // not exist.
            using (var stream = new FileStream(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filename), FileMode.Open, FileAccess.Read))
            {
                doc.Load(stream);
            }
            return doc;
        }

        private XmlDocument LoadEncryptedXml(string filename)
        {
            // Only an XmlException from parsing is caught, logged to the console and turned into
            // null; other exceptions reach the caller.
            try
            {
                var doc = new XmlDocument();
                using (var stream = new XorStream(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filename)))
                {
                    doc.Load(stream);
                }
                return doc;
            }
            catch (XmlException)
            {
                Console.WriteLine("Wrong encryption in " + filename);
            }
            return null;
        }

        private XmlDocument SaveEncryptedXml(string filename, XmlDocument doc)
        {
            // Writes through XorStream's two-argument constructor, unlike the one-argument form
            // used for reading; the same document is returned.
            using (var output = new XorStream(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filename), null))
            {
                doc.Save(output);
            }
            return doc;
        }

        private string getMAC()
        {
             // Address of the first non-loopback interface in enumeration order, as hex digits
             // without separators, or null when there is no such interface.
             return NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback).Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();
        }
    }
}
