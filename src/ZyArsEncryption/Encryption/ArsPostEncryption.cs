/*
 * Decode reverses Encode, so text can travel inside a URL without escaping.
 */
using System;
using System.Text;

namespace ZyArsEncryption.Encryption
{
    /// <summary>
    /// 网址参数编码：UTF-8字节的Base64，改用网址安全字符（+→-，/→_）并去掉补位的=；Decode为其逆
    /// </summary>
    public class ArsPostEncryption
    {
        public static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string Decode(string code)
        {
            string base64 = code.Replace('-', '+').Replace('_', '/');
            // Restores the padding: a length of 6 gets two = to make 8, and a length of 8 gets
            // none. A length of 1 mod 4 still fails in FromBase64String.
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')));
        }
    }
}
