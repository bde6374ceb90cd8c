using System;
using System.Security.Cryptography;
using System.Text;

namespace RENNONEX.Core.Net
{
    internal class SecurityHelper
    {
        /// <summary>
        /// Pads a string with spaces to occupy a multiple of the specified length
        /// </summary>
        private static string PadToMultipleOf(string src, int pad)
        {
            string s = "";
            // Rounds the length up to the next multiple of pad, e.g. length 5 with pad 4 gives 8.
            // A pad of zero throws DivideByZeroException.
            int len = (src.Length + pad - 1) / pad * pad;

            if (len != src.Length)
            {
                s = src;
                while (s.Length != len) s += ' ';
            }
            else
                s = src;

            return s;
        }

        /// <summary>
        /// Base 64 encodes the UTF-8 bytes of the given string
        /// </summary>
        public static string Encrypt(string dataToEncrypt)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(dataToEncrypt));
        }
    }
}
