/*
 * Extension checks for "has a value." A string qualifies only if it has a non-whitespace
 * character, and a sequence only if it is non-null with at least one element. Calling Any starts
 * enumerating a lazy sequence.
 */
namespace RALVAVEX.Utility.Extenisons
{
    public static class HasValueExtensions
    {
        /// <summary>
        /// 字符串不为 null、空或仅空白
        /// </summary>
        public static bool HasValue(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 集合不为 null 且有元素
        /// </summary>
        public static bool HasValue<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }
    }
}
