/*
 * IsEmpty forwards to StringExtensions, and ToList splits on commas, trims, drops empty parts and
 * converts each part with Convert.ChangeType. For example, " 1, 2,,3" as int gives [1, 2, 3]. Null
 * gives an empty list, and a part that cannot convert throws.
 */
namespace RALVAVEX.Utility.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// 是否为 null、空或仅空白
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            // The explicit class name is required: an unqualified IsEmpty(value) would bind to
            // this same method and recurse forever.
            return StringExtensions.IsEmpty(value);
        }

        /// <summary>
        /// 逗号分隔的字符串转为列表，空字符串得到空列表
        /// </summary>
        public static List<T> ToList<T>(this string value)
        {
            return (value ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(c => (T)Convert.ChangeType(c, typeof(T)))
                .ToList();
        }
    }
}
