/*
 * Password-change panel that passes the name and first two password boxes to its own service
 * instance when the name and first password are filled and the last two boxes match, clears all
 * fields, and on close sets the hosting window's dialog result.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserManagementService
{
	public partial class SettingsDialogRestricted : System.Windows.Controls.UserControl
	{
		
		public SettingsDialogRestricted()
		{
			InitializeComponent();
		}
		
		public SampleUserManagementService myUserManagementService = new SampleUserManagementService();
		
		void ChangePassword_button_Click(object sender, RoutedEventArgs e)
		{
			if(Name3_textBox.Text != "" & Password3_textBox.Password != "" & Password33_textBox.Password == Password333_textBox.Password)
			{
				myUserManagementService.ChangePassword(Name3_textBox.Text, Password3_textBox.Password, Password33_textBox.Password);
			}
			
			// Runs even when the checks fail, so rejected input is also wiped.
			ClearAllFields();
		}
		
		public void ClearAllFields()
		{
			Name3_textBox.Text="";
			Password3_textBox.Password="";
			Password33_textBox.Password="";
			Password333_textBox.Password="";
		}
		
		void close_Button_Click(object sender, RoutedEventArgs e)
		{
			(this.Parent as Window).DialogResult = true;
		}
	}
}
