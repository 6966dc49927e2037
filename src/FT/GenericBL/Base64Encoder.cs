/*
 * Turns text into the Base64 form of its UTF-8 bytes, using one instance method.
 */
using System;
using System.Text;

namespace FT.GenericBL
{
    public class Base64Encoder
    {
        public string GetEncodedString(string strText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(strText));
        }
    }
}
