/*
 * A settings window whose data context is a new SettingsVM; it closes itself when a "CloseView"
 * notification arrives through the default MvvmLight messenger. It also holds helpers that derive
 * a Base64 key from a passphrase and that encrypt or decrypt strings with AES in ECB mode, to and
 * from Base64. Further handlers open hyperlinks and launch Dongleless.exe from the program folder.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using DevExpress.Xpf.Core;

using SafePLC;
using SafePLC.Core;
using SafePLCApp.MVVM.ViewModel;

using GalaSoft.MvvmLight.Messaging;

namespace SafePLCApp.MVVM.View
{
    public partial class SettingsView : DXWindow
    {
        string KeyString         = "";

        public SettingsView()
        {
            InitializeComponent();
            // Registered before the view model is created. Any "CloseView" notification on the
            // default messenger closes this window, because the handler checks only the text.
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);            
            DataContext = new SettingsVM();
        }


        private void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {            
        }


        private void NotificationMessageReceived(NotificationMessage msg)
        {
            if (msg.Notification == "CloseView")
            {                
                this.Close();
            }
        }
        public string GenerateAPassKey(string passphrase)
        {
            // The passphrase's ASCII bytes serve as its own salt, so a given passphrase always
            // yields the same key string.
            string saltValue = passphrase;
            var hashAlgorithm = "SHA1";       // can be "MD5"
            int passwordIterations = 2;       // can be any number
            int keySize = 256;                // can be 192 or 128

            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            PasswordDeriveBytes password = new PasswordDeriveBytes(
                                        passphrase,
                                        saltValueBytes,
                                        hashAlgorithm,
                                        passwordIterations);

            byte[] keyBytes = password.GetBytes(keySize / 11);
            string keyString = Convert.ToBase64String(keyBytes);
            return keyString;
        }                
        /// <summary>
        /// Any exception returns "" instead, including a key whose UTF-8 byte length is not a valid
        /// AES key size (16, 24 or 32 bytes). ISO10126 padding fills with random bytes, so
        /// encrypting the same text twice can give different Base64 output.
        /// </summary>
        private static string Encrypt(string plainStr, string KeyString)
        {
            try
            {
                RijndaelManaged aesEncryption = new RijndaelManaged();
                aesEncryption.KeySize = 256;
                aesEncryption.BlockSize = 128;
                aesEncryption.Mode = CipherMode.ECB;
                aesEncryption.Padding = PaddingMode.ISO10126;

                var k = Encoding.UTF8.GetBytes(KeyString);
                aesEncryption.Key = k;

                var vectorBytes = Encoding.UTF8.GetBytes(plainStr);
                var crypto = aesEncryption.CreateEncryptor();


                var result = crypto.TransformFinalBlock(vectorBytes, 0, vectorBytes.Length);
                return Convert.ToBase64String(result);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reverses Encrypt: it decodes the Base64, decrypts with the same key and padding
        /// settings, and reads the bytes as UTF-8. Malformed Base64 or an invalid key size returns
        /// "".
        /// </summary>
        private static string Decrypt(string encryptedText, string KeyString)
        {
            try
            {
                RijndaelManaged aesEncryption = new RijndaelManaged();
                aesEncryption.KeySize   = 256;
                aesEncryption.BlockSize = 128;
                aesEncryption.Mode      = CipherMode.ECB;
                aesEncryption.Padding   = PaddingMode.ISO10126;

                var k = Encoding.UTF8.GetBytes(KeyString);
                aesEncryption.Key = k;

                ICryptoTransform decrypto = aesEncryption.CreateDecryptor();
                byte[] encryptedBytes = System.Convert.FromBase64CharArray(encryptedText.ToCharArray(), 0, encryptedText.Length);

                var result = Encoding.UTF8.GetString(decrypto.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length));
                return result;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {   //needs to specify File:// protocol when requiring to open local files into machine explorer (avoid hijacking with web browsers!)                
                // Any exception, such as a relative URI or no handler for the scheme, is
                // swallowed, and the event then stays unhandled.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
                e.Handled = true;
            }
            catch
            {
            }
        }

        private void OpenRegister(object sender, RoutedEventArgs e)
        {
	        // Launches only when the executable exists in the application folder; otherwise the
	        // click does nothing.
	        if (File.Exists(AppInfo.Paths.ExecutingDir + @"\Dongleless.exe"))
	        {
                System.Diagnostics.Process.Start(AppInfo.Paths.ExecutingDir + @"\Dongleless.exe", "1");
	        }
        }

       
    }
}
