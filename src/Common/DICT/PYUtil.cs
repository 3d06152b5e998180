/*
 * Builds an uppercase initials code from text. ASCII letters and digits are kept, and other ASCII
 * is dropped. Every other character is looked up by its two-byte GB2312 value in a table of range
 * starts.
 */
using System.Text;

namespace Common.DICT
{
    /// <summary>
    /// 拼音码
    /// </summary>
    public class PYUtil
    {
        private const string Initials = "ABCDEFGHJKLMNOPQRSTWXYZ";
        private static readonly int[] InitialStarts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1 };

        /// <summary>汉字取拼音首字母（GB2312一级汉字），字母数字照搬，其他略去；返回{输入码}</summary>
        public static string[] GetCodeByString(string text)
        {
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            StringBuilder code = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        code.Append(char.ToUpperInvariant(c));
                    }
                    continue;
                }
                byte[] bytes = gb2312.GetBytes(c.ToString());
                // A character that does not encode to two bytes gets 0, which is below every start
                // and adds nothing.
                int value = bytes.Length == 2 ? bytes[0] * 256 + bytes[1] : 0;
                // Scanning downward finds the highest start not above the value, and Initials[i]
                // is the letter paired with it; values at or above the upper bound in the check
                // add nothing.
                for (int i = InitialStarts.Length - 1; i >= 0; i--)
                {
                    if (value >= InitialStarts[i] && value < 0xD7FA)
                    {
                        code.Append(Initials[i]);
                        break;
                    }
                }
            }
            return new[] { code.ToString() };
        }
    }
}
