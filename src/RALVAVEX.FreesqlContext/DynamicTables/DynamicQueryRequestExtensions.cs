/*
 * Works on a DynamicQueryRequest's filter list in three ways. GetSubQueryFilters returns the
 * filters whose table metadata marks them as sub-query fields. TestInitAllQueryFilters replaces
 * the list with sample filters built from the table's system filter fields. MapFiltersToProperties
 * copies filter values into writable public properties of the request whose names match the
 * FieldName, ignoring case. For that mapping, a property map is built once per static request type
 * and kept in the shared PropertyCache. Each value goes through TypeConverter, and a null result
 * leaves the property unchanged.
 */
using FreeSql;
using RALVAVEX.DTO.Models.DynamicTables;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;



namespace RALVAVEX.FreesqlContext.DynamicTables
{


    /// <summary>
    /// Static extension holder. PropertyCache is its only shared state, and it stays alive for the
    /// whole process.
    /// </summary>
    public static class DynamicQueryRequestExtensions
    {
        // 缓存属性名到PropertyInfo的映射
        private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> PropertyCache
            = new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();

        // 类型安全的转换器
        private static class TypeConverter
        {
            /// <summary>
            /// Steps run in a fixed order: null, then exact type match, then string parsing, then
            /// general conversion. Example: a string "42" for an int? property unwraps to int,
            /// reaches the numeric branch and returns 42. A boxed int for an int? property is
            /// returned as is.
            /// </summary>
            public static object Convert(object value, Type targetType)
            {
                // A null return tells TrySetPropertyValue to skip the assignment.
                if (value == null) return null;

                // 获取实际的目标类型（处理Nullable）
                Type underlyingType = Nullable.GetUnderlyingType(targetType) ?? targetType;

                // 已经是正确类型，直接返回
                if (IsAlreadyTargetType(value, targetType, underlyingType))
                    return value;

                // 字符串转换
                if (value is string stringValue)
                    return ConvertFromString(stringValue, targetType, underlyingType);

                // 通用转换
                return ConvertGeneric(value, underlyingType);
            }

            private static bool IsAlreadyTargetType(object value, Type targetType, Type underlyingType)
            {
                Type valueType = value.GetType();
                // Only an exact match counts. An int value for a long property fails this check
                // and goes on to ConvertGeneric, where ChangeType widens it.
                return valueType == targetType || valueType == underlyingType;
            }

            private static object ConvertFromString(
                string stringValue,
                Type targetType,
                Type underlyingType)
            {
                // Whitespace-only strings never reach the parsers. An int property gets 0 and is
                // overwritten. An int? or string property gets null and is left unchanged.
                if (string.IsNullOrWhiteSpace(stringValue))
                    return HandleEmptyString(targetType);

                // 处理bool类型
                if (underlyingType == typeof(bool))
                    return ConvertToBoolean(stringValue);

                // 处理枚举
                if (underlyingType.IsEnum)
                    return ConvertToEnum(stringValue, underlyingType);

                // 处理日期时间
                if (underlyingType == typeof(DateTime))
                    return ConvertToDateTime(stringValue);

                // 处理数字类型
                if (IsNumericType(underlyingType))
                    return System.Convert.ChangeType(stringValue, underlyingType, System.Globalization.CultureInfo.InvariantCulture);

                // 其他类型使用Convert.ChangeType
                return ConvertGeneric(stringValue, underlyingType);
            }

            private static object HandleEmptyString(Type targetType)
            {
                // 空字符串：非可空值类型返回默认值，其余返回null
                if (targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null)
                    return Activator.CreateInstance(targetType);

                return null;
            }

            /// <summary>
            /// Besides what bool.TryParse accepts, "1" and "0" are recognised. Any other text, such
            /// as "yes", gives null, so the property keeps its value.
            /// </summary>
            private static bool? ConvertToBoolean(string value)
            {
                // 尝试标准bool解析
                if (bool.TryParse(value, out bool result))
                    return result;

                // 尝试"1"/"0"或"true"/"false"
                if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase))
                    return true;

                if (value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase))
                    return false;

                // 转换失败返回null
                return null;
            }

            private static object ConvertToEnum(string value, Type enumType)
            {
                // Numeric text goes through Enum.ToObject, which also accepts values the enum does
                // not define, such as "99". Names go to Enum.Parse, whose ArgumentException for an
                // unknown name is caught and logged by TrySetPropertyValue.
                if (int.TryParse(value, out int intValue))
                    return Enum.ToObject(enumType, intValue);

                return Enum.Parse(enumType, value, ignoreCase: true);
            }

            private static DateTime? ConvertToDateTime(string value)
            {
                // DateTime.TryParse reads the text with the current culture. An unparseable date
                // gives null rather than an exception.
                if (DateTime.TryParse(value, out DateTime dateTime))
                    return dateTime;

                return null;
            }

            private static bool IsNumericType(Type type)
            {
                // uint, ulong, ushort and sbyte are not listed, so they fall through to
                // ConvertGeneric. That path uses the current culture and swallows errors, unlike
                // the invariant-culture branch used for the listed types.
                return type == typeof(int) || type == typeof(long) ||
                       type == typeof(decimal) || type == typeof(double) ||
                       type == typeof(float) || type == typeof(short) ||
                       type == typeof(byte);
            }

            /// <summary>
            /// Errors are swallowed here and turned into null. A failed conversion on this path is
            /// therefore neither logged nor applied, unlike the numeric branch, whose
            /// FormatException (for example "1.5" to int) propagates and gets logged.
            /// </summary>
            private static object ConvertGeneric(object value, Type targetType)
            {
                try
                {
                    return targetType.IsEnum ? Enum.ToObject(targetType, value) : System.Convert.ChangeType(value, targetType);
                }
                catch
                {
                    return null;
                }
            }
        }

        #region 子查询条件取/设

        /// <summary>
        /// 动态获取过滤条件
        /// =非本表数据
        /// </summary>
        public static List<FieldFilter> GetSubQueryFilters(this DynamicQueryRequest request)
        {
            // Returns early without loading table metadata, and the new empty list is never shared
            // with the request.
            if (request.Filters == null || request.Filters.Count == 0)
            {
                return new List<FieldFilter>();
            }

            var tableMetadata = DynamicTableCache.GetTableConfigByDynamicCode(request.DynamicCode, request.IsDebugger);
            // A filter is kept only if its FieldName is a key in FieldDict and that field's
            // IsSubquery is set. Unknown field names are dropped, not reported.
            return request.Filters.Where(filter => tableMetadata.FieldDict.TryGetValue(filter.FieldName, out var fieldInfo) && fieldInfo.IsSubquery).ToList();
        }


        /// <summary>
        /// 按系统过滤字段重新生成测试用的过滤条件
        /// </summary> 
        public static void TestInitAllQueryFilters(this DynamicQueryRequest request)
        {
            var tableMetadata = DynamicTableCache.GetTableConfigByDynamicCode(request.DynamicCode, request.IsDebugger);
            // Filters must already be non-null, because the method clears it before adding
            // anything.
            request.Filters.Clear();
            foreach (var fieldName  in tableMetadata.SysFilterFields)
            {
                // The indexer throws KeyNotFoundException if a system filter field has no entry in
                // FieldDict.
                var fieldInfo=tableMetadata.FieldDict[fieldName];
                FieldFilter fieldFilter = new FieldFilter { FieldName = fieldInfo.FieldName, FilterType = fieldInfo.FilterType };
                switch (fieldFilter.FilterType)
                {
                    case FilterType.StringLike:
                    case FilterType.StringStart:
                        fieldFilter.Operator = FilterOperator.Like;
                        fieldFilter.Value = "1";
                        break;
                    case FilterType.Number:
                    case FilterType.String:
                    case FilterType.StateEnum:
                    case FilterType.StateSystem:
                        fieldFilter.Operator = FilterOperator.Equal;
                        fieldFilter.Value = "1";
                        break;
                    case FilterType.DateRange:
                        fieldFilter.Operator = FilterOperator.Between;
                        // The date range covers the local current day: a run on day D produces D
                        // as Value and D+1 as SecondValue, both formatted yyyy-MM-dd.
                        fieldFilter.Value = DateTime.Now.Date.ToString("yyyy-MM-dd");// 时间期间默认当前天
                        fieldFilter.SecondValue = DateTime.Now.AddDays(1).Date.ToString("yyyy-MM-dd");
                        break;
                    // 其他判断
                    case FilterType.Bool:
                        // These filter types get no operator or value, but each one is still added
                        // to the list below with only FieldName and FilterType set.
                        break;
                    case FilterType.Title:
                        break;
                    case FilterType.FilterObject:
                        break;
                    case FilterType.Customize:
                        break;
                    case FilterType.Grid:
                        break;
                    default:
                        break;
                }
                request.Filters.Add(fieldFilter);
            }
        }


        /// <summary>
        /// 将请求中的过滤条件映射到请求对象的属性上
        /// </summary> 
        public static void MapFiltersToProperties<TRequest>(this TRequest request)
            where TRequest : DynamicQueryRequest
        {
            // Returns before any cache lookup, so an empty request never creates a PropertyCache
            // entry.
            if (request.Filters == null || !request.Filters.Any())
                return;

            // 获取或创建属性映射缓存
            var propertyMap = GetOrCreatePropertyMap<TRequest>();

            // 执行属性映射
            MapFiltersToRequestProperties(request, propertyMap);
        }

        #region 内部实现

        private static Dictionary<string, PropertyInfo> GetOrCreatePropertyMap<TRequest>()
        {
            // The map is keyed by typeof(TRequest), the compile-time type. A derived request
            // passed as DynamicQueryRequest maps only the base class's properties. On a concurrent
            // first call, GetOrAdd may build the map twice but keeps a single instance.
            return PropertyCache.GetOrAdd(typeof(TRequest), BuildPropertyMap);
        }

        private static Dictionary<string, PropertyInfo> BuildPropertyMap(Type type)
        {
            // Inherited public properties are included, so base request members can also be
            // targets of a filter.
            var properties = type
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite);

            // Case-insensitive keys let a filter named "username" set a property named UserName.
            var map = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var prop in properties)
            {
                // Indexer assignment lets a later property whose name differs only in case replace
                // an earlier one instead of throwing.
                map[prop.Name] = prop;
            }
            return map;
        }

        private static void MapFiltersToRequestProperties<TRequest>(
            TRequest request,
            Dictionary<string, PropertyInfo> propertyMap)
            where TRequest : DynamicQueryRequest
        {
            // Filters are applied in list order, so a later filter on the same field overwrites
            // the value set by an earlier one.
            foreach (var filter in request.Filters)
            {
                if (!IsValidFilter(filter))
                    continue;

                if (!TryGetProperty(filter.FieldName, propertyMap, out var property))
                    continue;

                TrySetPropertyValue(request, property, filter);
            }
        }

        private static bool IsValidFilter(FieldFilter filter)
        {
            // An empty-string Value passes this check and is handled by HandleEmptyString during
            // conversion.
            return !string.IsNullOrWhiteSpace(filter.FieldName)
                   && filter.Value != null;
        }

        private static bool TryGetProperty(
            string fieldName,
            Dictionary<string, PropertyInfo> propertyMap,
            out PropertyInfo property)
        {
            return propertyMap.TryGetValue(fieldName, out property);
        }

        private static void TrySetPropertyValue<TRequest>(
            TRequest request,
            PropertyInfo property,
            FieldFilter filter)
        {
            try
            {
                object convertedValue = TypeConverter.Convert(filter.Value, property.PropertyType);

                // Skipping null keeps the property's existing value when parsing fails, for
                // example a bool text that is not recognised.
                if (convertedValue != null)
                {
                    property.SetValue(request, convertedValue);
                }
            }
            catch (Exception ex)
            {
                // Failures from the string parsers or from SetValue are logged as warnings, and
                // mapping continues with the next filter.
                LogConversionError(filter.FieldName, property.Name, ex);
            }
        }

        private static void LogConversionError(string filterName, string propertyName, Exception ex)
        {
            Log.Warning(ex, "过滤条件 {FilterName} 的值无法转换为属性 {PropertyName} 的类型", filterName, propertyName);
        }


        #endregion



        #endregion 
    }
}
