using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// String helpers: a shared StringBuilder, concatenation, display length (a CJK character
    /// counts two), name length checks and MD5.
    /// </summary>
    public static class StringUtils
    {
        private static readonly StringBuilder s_builder = new StringBuilder(256);

        /// <summary>
        /// A shared, emptied StringBuilder; use it before anything else asks for it again.
        /// </summary>
        public static StringBuilder newStringBuilder
        {
            get
            {
                s_builder.Length = 0;
                return s_builder;
            }
        }

        public static string CombineString(params string[] parts)
        {
            return string.Concat(parts);
        }

        private static bool IsWide(char c)
        {
            return c > 0x7f;
        }

        /// <summary>
        /// Display length: one per ASCII character, two per other character.
        /// </summary>
        public static int ByteLength(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            int length = 0;
            for (int i = 0; i < str.Length; i++)
            {
                length += IsWide(str[i]) ? 2 : 1;
            }
            return length;
        }

        /// <summary>
        /// True when str holds a CJK ideograph.
        /// </summary>
        public static bool HasChinese(ref string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] >= 0x4e00 && str[i] <= 0x9fff)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Trims str and checks its display length lies in [min, max].
        /// </summary>
        public static bool ValidStringLength(ref string str, int min, int max)
        {
            str = str == null ? string.Empty : str.Trim();
            int length = ByteLength(str);
            return length >= min && length <= max;
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text.
        /// </summary>
        public static string ConvertToMd5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
