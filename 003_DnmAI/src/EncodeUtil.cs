/*
 * Produces MD5 digests as lowercase hex text; the string overload hashes the UTF-16 little-endian
 * bytes of the text.
 */
using System.Security.Cryptography;
using System.Text;
using System;

public class EncodeUtil
{
    public EncodeUtil()
    {
    }

    public static string EncodeMD5(string str)
    {
        UnicodeEncoding enc = new UnicodeEncoding();
        byte[] buf = enc.GetBytes(str);

        return EncodeMD5(buf);
    }

    public static string EncodeMD5(byte[] bytes)
    {
        MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
        byte[] hash = md5CSP.ComputeHash(bytes);

        string result = string.Empty;

        for (int i = 0; i < hash.Length; i++)
        {
            // Each byte becomes two hex digits (0x0A gives "0a"), so a 16-byte hash already makes
            // 32 characters and the PadLeft below leaves it unchanged.
            result += Convert.ToString(hash[i], 16).PadLeft(2, '0');
        }

        string retResult = result.PadLeft(32, '0');

        return retResult;
    }
}
