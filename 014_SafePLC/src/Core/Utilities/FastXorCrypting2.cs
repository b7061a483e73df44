/*
 * XOR-based text transforms in a class nested in Crypting. EncryptDecrypt XORs each character with
 * the key character at the same position modulo the key length, so running it twice with the same
 * key restores the text. Encrypt applies it with CryptingKey. EasyXor XORs the encoded bytes of a
 * string with one integer and returns Base64.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace SafePLC.Core.Utilities
{
    public static partial class Crypting
    {
        /// <remarks>
        /// Source: http://social.msdn.microsoft.com/Forums/vstudio/en-US/671eeb58-c5bf-4423-9121-3934d919187f/fastconcat?forum=csharpgeneral#7a62dc41-c1d4-4adc-9bb8-d9c718cfb99e
        /// 
        /// MSND: Snippets and helpers
        /// MSDN: Snippets and Helpers > XOR String or binary data with a string or binary Text using .NET
        /// http://msdn.microsoft.com/en-us/magazine/cc163628.aspx
        /// </remarks>
        public class FastXorCrypting2
        {
            public static string Encrypt(string text)
            {
                return FastXorCrypting2.EncryptDecrypt(text, CryptingKey);
            }


            /// <summary>
            /// An instance method, unlike the others here. Encoding.Default makes the bytes depend
            /// on the system code page. (byte)(b ^ key) keeps only the low 8 bits of key, so for
            /// example key 0x141 acts as 0x41.
            /// </summary>
            public string EasyXor(string strData, int key)
            {
                if (strData.Length > 0)
                {
                    byte[] EncryptedBytes = System.Text.Encoding.Default.GetBytes(strData);

                    for (int i = 0; i < EncryptedBytes.Length; i++)
                                EncryptedBytes[i] = (byte)(EncryptedBytes[i] ^ key);

                    return Convert.ToBase64String(EncryptedBytes);
                }
                else
                    return strData;
            }

            /// <summary>
            /// Works on UTF-16 chars, so each output char is one input char XORed with one key char
            /// and the length never changes. For example, with a two-char key the char at index 3
            /// uses key[1], since 3 % 2 = 1.
            /// </summary>
            public static string EncryptDecrypt(string textToEncrypt, string key)
            {
                StringBuilder inSb = new StringBuilder(textToEncrypt);
                StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
                char c;
                for (int i = 0; i < textToEncrypt.Length; i++)
                {
                    c = inSb[i];
                    c = (char)(c ^ key[i % key.Length]);
                    outSb.Append(c);
                }
                return outSb.ToString();
            }


            public static string Encrypt2(string textToEncrypt, string key)
            {
                return "";
            }
        }
    }
}
