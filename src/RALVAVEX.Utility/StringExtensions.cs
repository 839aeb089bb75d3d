/*
 * IsEmpty is true for null, empty or whitespace-only strings, so "  " counts as empty.
 */
namespace RALVAVEX.Utility
{
    public static class StringExtensions
    {
        /// <summary>
        /// 是否为 null、空或仅空白
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
