/*
 * Returns an enum value's Description text, falling back to its ToString name. For example,
 * FilterOperator.GreaterThan gives 大于. A value with no matching field, such as an undefined
 * number, gets a null lookup and so returns the plain name.
 */
using System.ComponentModel;
using System.Reflection;

namespace RALVAVEX.Utility.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// 枚举值的中文（zh-CN）名称，取自 Description 特性，没有时为枚举名
        /// </summary>
        public static string GetDisplayNameByCultureInfo(this Enum value)
        {
            var name = value.ToString();
            return value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
