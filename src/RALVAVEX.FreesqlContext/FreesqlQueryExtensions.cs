/*
 * Turns a DynamicQueryRequest into raw SQL WHERE fragments and applies them to a FreeSql select
 * object that is handled only as object, through reflection. Field metadata comes from
 * DynamicTableCache by dynamic code. Each field's table type is looked up among the query object's
 * generic type arguments, and its position gives the alias a, b, c and so on.
 * ApplyDynamicSubQueryCore applies only subquery fields. ApplyDynamicQueryCore applies the rest
 * and can first inject the business ids a subquery produced as a Contains filter on the relation
 * key field. Sorting does not touch the query; it appends to the request's Sorts list instead.
 */
using FreeSql.Internal.Model;
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.FreesqlContext.DynamicTables;
using System.Reflection;
using System.Linq.Expressions;
using RALVAVEX.FreesqlContext.Extensions;
using RALVAVEX.Utility.Helpers;
using System.Numerics;

namespace RALVAVEX.FreesqlContext
{
    /// <summary>
    /// Freesql查询扩展方法
    /// </summary>
    internal static class FreesqlQueryExtensions
    {
       
        /// <summary>
        /// 应用动态查询过滤和排序 - 核心单表逻辑 不能直接使用必须被包装后才能使用
        /// </summary>
        /// <param name="query">查询对象</param>
        /// <param name="request">动态查询请求</param>
        /// <returns>应用查询条件后的查询对象</returns>
        internal static object ApplyDynamicQueryCore(this object query, DynamicQueryRequest request, SubQueryResponse subQueryResponse = null)
        {
            if (query == null || request == null)
                return query;
            // Every filter and sort below is resolved against this config's FieldDict, which is
            // keyed by the field names the request carries.
            var tableConfig= DynamicTableCache.GetTableConfigByDynamicCode(request.DynamicCode, request.IsDebugger);
            List<TableFieldInfo> relationKeyDtos = tableConfig.FieldDict.Values.Where(f => f.IsRelationKey).ToList();
            // At most one field may be marked as relation key, because the subquery ids are
            // matched against a single column.
            if (relationKeyDtos.Count>1)
            {
                throw new Exception("查询DTO中 存在多个特性：RelationKeyAttribute");
            }

            // When a subquery produced results, its ids are inserted as the first filter so the
            // main query is narrowed to those business ids. This mutates request.Filters, so
            // calling again with the same request inserts the filter again.
            if ((subQueryResponse != null) && subQueryResponse.HasSubFilter)
            {
                if (relationKeyDtos.Count==0)
                {
                    throw new Exception("传入子查询结果后， 查询DTO中必须有一个关联主键 需要打特性：RelationKeyAttribute");
                }
                TableFieldInfo relationDto = relationKeyDtos[0];
                // The filter is looked up later by DtoPropertyName, so that name must be a
                // FieldDict key. Whether Contains with an id collection becomes an IN list depends
                // on the field's FilterType: Text and the dropdown types produce one, Number
                // produces no condition.
                request.Filters.Insert(0,new FieldFilter() { FieldName=relationDto.DtoPropertyName,Operator=FilterOperator.Contains,Value=subQueryResponse.BusinessIds });
            }
            // Filters run before sorting; each condition is a separate Where call, which FreeSql
            // combines with AND in list order.
            query = ApplyFilters(query,request.Filters, tableConfig, request.IsDebugger);
            // Sorting only records PagingSort entries on request.Sorts; the object returned is the
            // same query.
            query = ApplySorting(query, request.DynamicSorts, tableConfig, request);

            return query;
        }

        /// <summary>
        /// Returns null when there is nothing to do or the table types cannot be read, and boxed
        /// false when sub filters existed but none applied to this query. Otherwise it returns the
        /// filtered query, so callers have three outcomes to tell apart.
        /// </summary>
        internal static object ApplyDynamicSubQueryCore(this object query, DynamicQueryRequest request)
        {
            if (query == null || request == null)
                return null;

            // Only the filters returned by GetSubQueryFilters are considered here; regular filters
            // are left to ApplyDynamicQueryCore.
            var subFilters = request.GetSubQueryFilters();
            if (subFilters == null || subFilters.Count == 0)
                return null;

            var tableConfig = DynamicTableCache.GetTableConfigByDynamicCode(request.DynamicCode,request.IsDebugger);
            // The query's generic type arguments list the tables it selects from; a field is
            // applied only if its table type is among them.
            var queryTables = ExtractTableTypesFromQuery(query);
            if (queryTables == null || !queryTables.Any())
            {
                if (request.IsDebugger) Console.WriteLine($"无法提取查询的表类型，跳过子查询过滤");
                return null;
            }

            bool haveSubFilter = false;
            // A filter is skipped, with a debug message, when its field is unknown, is not marked
            // as subquery, or belongs to a table this query does not select.
            foreach (var filter in subFilters)
            {
                if (!tableConfig.FieldDict.TryGetValue(filter.FieldName, out var fieldInfo))
                {
                    if (request.IsDebugger) Console.WriteLine($"当前查询未找到配置 {filter.FieldName}，跳过字段 {filter.FieldName}");
                    continue;
                }

                if (!fieldInfo.IsSubquery)
                {
                    if (request.IsDebugger) Console.WriteLine($"当前查询不是子查询 跳过，跳过字段 {fieldInfo.FieldName}");
                    continue;
                }
                if (!queryTables.Contains(fieldInfo.TableType))
                {
                    if (request.IsDebugger) Console.WriteLine($"当前查询不包含表类型 {fieldInfo.TableType.Name}，跳过字段 {fieldInfo.FieldName}");
                    continue;
                }
                query = ApplyFieldFilter(query, filter, fieldInfo, tableConfig, request.IsDebugger);
                // Set once a filter reaches ApplyFieldFilter, even if that call added no condition
                // because the operator was unsupported.
                haveSubFilter = true;
            }
            if (!haveSubFilter)
            {
                // Boxed false rather than null signals that sub filters existed but none matched
                // this query's tables.
                return false;
            }
            return query;
        }

        #region 私有方法

        /// <summary>
        /// 应用过滤条件 - 响应类版本
        /// </summary>
        private static object ApplyFilters(object query, List<FieldFilter> filters, DynamicTableConfig tableConfig, bool isDebug)
        {
            // A null or empty filter list leaves the query as is.
            if (filters == null || filters.Count == 0)
                return query;

            // 遍历每个过滤条件
            foreach (var filter in filters)
            {
                // 获取字段信息
                if (tableConfig.FieldDict.TryGetValue(filter.FieldName, out var fieldInfo) && fieldInfo.IsSubquery == false)
                {
                    // 应用单个字段过滤
                    query = ApplyFieldFilter(query, filter, fieldInfo, tableConfig, isDebug);
                }
            }

            // Unknown field names and subquery fields leave no condition and no debug message
            // here; subquery fields are handled by ApplyDynamicSubQueryCore.
            return query;
        }

        /// <summary>
        /// 应用单个字段过滤
        /// </summary>

        private static object ApplyFieldFilter(object query, FieldFilter filter, TableFieldInfo fieldInfo, DynamicTableConfig tableConfig, bool isDebug)
        {
            // 检查过滤操作符是否被当前过滤类型支持
            if (!DynamicTableCache.IsOperatorSupported(fieldInfo.FilterType, filter.Operator))
            {
                if (isDebug)
                {
                    Console.WriteLine($"警告: 字段 {fieldInfo.FieldName} 的过滤类型 {fieldInfo.FilterType} 不支持操作符 {filter.Operator}");
                }
                // An operator not supported by the field's FilterType drops this one filter
                // without error, and the remaining filters still apply.
                return query;
            }

            // 获取正确的表别名
            string tableAlias = GetTableAliasForField(fieldInfo.TableType, tableConfig, query);

            // 基本属性直接构建SQL条件
            // 完整地构建带表别名的SQL条件
            string completeSqlCondition = BuildCompleteSqlCondition(tableAlias, fieldInfo.DatabaseFieldName, fieldInfo.FilterType, filter.Operator, filter.Value, filter.SecondValue);

            // 应用简化的SQL条件
            if (!string.IsNullOrEmpty(completeSqlCondition))
            {
                // Builders return null for operators they don't handle, so those filters are
                // dropped here as well.
                query = CallWhereSql(query, completeSqlCondition, isDebug);
            }

            return query;
        }

        /// <summary>
        /// 完整地构建SQL条件（包含表别名）
        /// </summary>
        public static string BuildCompleteSqlCondition(string tableAlias, string databaseFieldName, FilterType filterType, FilterOperator filterOperator, object value, object secondValue)
        {
            // The column is double-quoted after the alias, e.g. alias b and column user_name give
            // b."user_name", with the configured name used verbatim.
            string fieldExpression = $"{tableAlias}.\"{databaseFieldName}\"";

            // Dispatch is by the field's configured FilterType, not by the runtime type of the
            // value.
            switch (filterType)
            {
                case FilterType.Text:
                    return BuildTextSqlCondition(fieldExpression, filterOperator, value);
                case FilterType.Number:
                    return BuildNumberSqlCondition(fieldExpression, filterOperator, value, secondValue);
                case FilterType.DropdownSelect:
                case FilterType.DropdownEntity:
                    return BuildDropdownNumberSqlCondition(fieldExpression, filterOperator, value);
                case FilterType.DropdownText:
                    return BuildDropdownTextSqlCondition(fieldExpression, filterOperator, value);
                case FilterType.Boolean:
                    return BuildBooleanSqlCondition(fieldExpression, filterOperator, value);
                case FilterType.Date:
                    return BuildDateSqlCondition(fieldExpression, filterOperator, value, secondValue);
                default:
                    // A FilterType without a builder throws, unlike unsupported operators, which
                    // are skipped earlier.
                    throw new NotSupportedException($"不支持的过滤类型: {filterType}");
            }
        }



        /// <summary>
        /// 构建文本类型的SQL条件（Text）- 使用ilike忽略大小写
        /// </summary>
        private static string BuildTextSqlCondition(string fieldExpression, FilterOperator filterOperator, object value)
        {
            // A value counts as a list only if it is IEnumerable<string> or IEnumerable<object>. A
            // plain string is neither and stays scalar, and so does a List<long>, because
            // value-type sequences are not IEnumerable<object>.
            var valueList = value as IEnumerable<string> ?? value as IEnumerable<object>;

            // 如果是列表，根据操作符构建相应的SQL IN/NOT IN条件
            if (valueList != null)
            {
                // Null items are dropped first; if nothing remains, 1 = 0 makes the filter match
                // no rows.
                valueList = valueList.Where(v => v != null).ToList();
                if (!valueList.Any())
                {
                    return "1 = 0";
                }
                switch (filterOperator)
                {
                    case FilterOperator.NotEquals:
                        return $"{fieldExpression} not IN ({string.Join(",", valueList.Select(c => FormatSqlValue(c)))})";
                    case FilterOperator.Contains:
                    case FilterOperator.Equals:
                    case FilterOperator.StartsWith:
                    case FilterOperator.EndsWith:
                        // With a list, the pattern operators collapse into an exact IN match, e.g.
                        // Contains with ["ab","cd"] gives col IN ('ab','cd'), not a substring
                        // search.
                        return $"{fieldExpression} IN ({string.Join(",", valueList.Select(c => FormatSqlValue(c)))})";

                    // The empty checks ignore the supplied list values entirely.
                    case FilterOperator.IsEmpty:
                        return $"{fieldExpression} IS NULL OR {fieldExpression} = ''";
                    case FilterOperator.IsNotEmpty:
                        return $"{fieldExpression} IS NOT NULL AND {fieldExpression} != ''";
                    default:
                        return null;
                }
            }

            // 非列表值处理
            switch (filterOperator)
            {
                case FilterOperator.Equals:
                    // Equals with a null value produces col = NULL, which no row satisfies in SQL.
                    return $"{fieldExpression} = {FormatSqlValue(value)}";
                case FilterOperator.NotEquals:
                    return $"{fieldExpression} != {FormatSqlValue(value)}";
                case FilterOperator.Contains:
                    // Pattern operators wrap the value in % and use ilike, PostgreSQL's
                    // case-insensitive LIKE, e.g. Contains with ab becomes ilike '%ab%'.
                    if (value != null)
                        return $"{fieldExpression} ilike {FormatSqlValue($"%{value}%")}";
                    // A null value with a pattern operator breaks out to the final return null, so
                    // no condition is added.
                    break;
                case FilterOperator.StartsWith:
                    if (value != null)
                        return $"{fieldExpression} ilike {FormatSqlValue($"{value}%")}";
                    break;
                case FilterOperator.EndsWith:
                    if (value != null)
                        return $"{fieldExpression} ilike {FormatSqlValue($"%{value}")}";
                    break;
                case FilterOperator.IsEmpty:
                    return $"{fieldExpression} IS NULL OR {fieldExpression} = ''";
                case FilterOperator.IsNotEmpty:
                    return $"{fieldExpression} IS NOT NULL AND {fieldExpression} != ''";
            }

            return null;
        }

        /// <summary>
        /// 构建数字类型的SQL条件（Number）
        /// </summary>
        private static string BuildNumberSqlCondition(string fieldExpression, FilterOperator filterOperator, object value, object secondValue)
        {
            // Values go through FormatSqlValue, so numeric CLR types are emitted unquoted and
            // strings quoted, e.g. GreaterThan with 10 gives col > 10.
            switch (filterOperator)
            {
                case FilterOperator.Equals:
                    return $"{fieldExpression} = {FormatSqlValue(value)}";
                case FilterOperator.NotEquals:
                    return $"{fieldExpression} != {FormatSqlValue(value)}";
                case FilterOperator.GreaterThan:
                    return $"{fieldExpression} > {FormatSqlValue(value)}";
                case FilterOperator.GreaterThanOrEqual:
                    return $"{fieldExpression} >= {FormatSqlValue(value)}";
                case FilterOperator.LessThan:
                    return $"{fieldExpression} < {FormatSqlValue(value)}";
                case FilterOperator.LessThanOrEqual:
                    return $"{fieldExpression} <= {FormatSqlValue(value)}";
                case FilterOperator.Between:
                    // Between needs both bounds, and SQL BETWEEN includes both ends; if either
                    // bound is null, no condition is produced.
                    if (value != null && secondValue != null)
                        return $"{fieldExpression} BETWEEN {FormatSqlValue(value)} AND {FormatSqlValue(secondValue)}";
                    break;
            }

            return null;
        }

        /// <summary>
        /// 构建布尔类型的SQL条件（Boolean）
        /// </summary>
        private static string BuildBooleanSqlCondition(string fieldExpression, FilterOperator filterOperator, object value)
        {
            // Booleans render as 't' or 'f' through FormatSqlValue; operators other than Equals
            // and NotEquals give no condition.
            switch (filterOperator)
            {
                case FilterOperator.Equals:
                    return $"{fieldExpression} = {FormatSqlValue(value)}";
                case FilterOperator.NotEquals:
                    return $"{fieldExpression} != {FormatSqlValue(value)}";
                default:
                    return null;
            }
        }

        /// <summary>
        /// 构建字典数字类型的SQL条件（DropdownSelect, DropdownEntity）
        /// </summary>
        private static string BuildDropdownNumberSqlCondition(string fieldExpression, FilterOperator filterOperator, object value)
        {
            // Equals and Contains both go to BuildInCondition, so a collection gives IN and a
            // scalar gives =, e.g. Equals with [1,2] gives col IN (1,2).
            switch (filterOperator)
            {
                case FilterOperator.Equals:
                    return BuildInCondition(fieldExpression, value);
                case FilterOperator.NotEquals:
                    return BuildNotInCondition(fieldExpression, value);
                case FilterOperator.Contains:
                    return BuildInCondition(fieldExpression, value);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 构建IN条件
        /// </summary>
        private static string BuildInCondition(string fieldExpression, object value)
        {
            // A null value matches nothing through 1 = 0.
            if (value == null)
                return "1 = 0";

            // 支持long列表
            if (value is IEnumerable<long> longValues)
            {
                // Zero ids are removed from long lists, so [0,5] gives IN (5) and [0] alone gives
                // 1 = 0.
                var validLongValues = longValues.Where(v => v != 0).ToList();
                if (!validLongValues.Any())
                    return "1 = 0";

                return $"{fieldExpression} IN ({string.Join(",", validLongValues.Select(c => FormatSqlValue(c)))})";
            }

            // 支持字符串列表
            if (value is IEnumerable<string> stringValues)
            {
                var validStringValues = stringValues.Where(v => v != null).ToList();
                if (!validStringValues.Any())
                    return "1 = 0";

                return $"{fieldExpression} IN ({string.Join(",", validStringValues.Select(c => FormatSqlValue(c)))})";
            }

            // 支持object列表
            if (value is System.Collections.IEnumerable objValues && !(value is string))
            {
                // Any other collection, excluding string itself, is treated as objects with only
                // nulls removed; zeros are kept here, unlike in the long branch.
                var validObjValues = objValues.Cast<object>().Where(v => v != null).ToList();
                if (!validObjValues.Any())
                    return "1 = 0";

                return $"{fieldExpression} IN ({string.Join(",", validObjValues.Select(FormatSqlValue))})";
            }

            // 支持逗号分隔的字符串
            if (value is string strValue && strValue.Contains(","))
            {
                // Text containing a comma is turned into items by the ToList<string> helper, and
                // each item that TryParseNumber parses as int, long or decimal is emitted
                // unquoted.
                var splitValues = strValue.ToList<string>()
                    .Select(v => TryParseNumber(v) ?? v) // 尝试转换为数字，否则保持字符串
                    .ToList();
                if (!splitValues.Any())
                    return "1 = 0";

                return $"{fieldExpression} IN ({string.Join(",", splitValues.Select(FormatSqlValue))})";
            }

            // 单个值
            return $"{fieldExpression} = {FormatSqlValue(value)}";
        }

        /// <summary>
        /// 尝试将字符串转换为数字
        /// </summary>
        private static object? TryParseNumber(string value)
        {
            // 尝试解析为int
            if (int.TryParse(value, out int intValue))
                return intValue;

            // 尝试解析为long
            if (long.TryParse(value, out long longValue))
                return longValue;

            // 尝试解析为decimal
            if (decimal.TryParse(value, out decimal decimalValue))
                return decimalValue;

            // 转换失败 
            return value;
        }

        /// <summary>
        /// 构建NOT IN条件
        /// </summary>
        private static string BuildNotInCondition(string fieldExpression, object value)
        {
            // 逗号分隔的字符串与IN条件一样拆分，尝试转换为数字
            if (value is string strValue && strValue.Contains(","))
                value = strValue.ToList<string>().Select(v => TryParseNumber(v) ?? v);

            // Comma text has already been converted above, so from here a collection gives NOT IN
            // and anything else gives !=.
            if (value is System.Collections.IEnumerable objValues && !(value is string))
            {
                var validObjValues = objValues.Cast<object>().Where(v => v != null).ToList();
                // An empty or all-null collection excludes nothing, so 1 = 1 keeps every row, the
                // opposite of the 1 = 0 that BuildInCondition returns.
                if (!validObjValues.Any())
                    return "1 = 1";

                var sqlStrings = validObjValues.Select(FormatSqlValue);
                return $"{fieldExpression} NOT IN ({string.Join(",", sqlStrings)})";
            }

            // A null scalar yields col != NULL, which no row satisfies in SQL.
            return $"{fieldExpression} != {FormatSqlValue(value)}";
        }

        /// <summary>
        /// 构建下拉文本类型的SQL条件（DropdownText）
        /// </summary>
        private static string BuildDropdownTextSqlCondition(string fieldExpression, FilterOperator filterOperator, object value)
        {
            // 逗号分隔的字符串按文本拆分，不转为数字
            if (value is string strValue && strValue.Contains(","))
                value = strValue.ToList<string>();

            // Unlike the numeric dropdown, items stay strings and are not parsed as numbers, and
            // NotEquals returns null.
            switch (filterOperator)
            {
                case FilterOperator.Equals:
                case FilterOperator.Contains:
                    return BuildInCondition(fieldExpression, value);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 构建日期类型的SQL条件（Date）
        /// </summary>
        private static string BuildDateSqlCondition(string fieldExpression, FilterOperator filterOperator, object value,object secondValue)
        {
            //兼容旧设置
            List<object> objectSet;
            // A Contains filter with a two-item collection is rewritten as Between on those items,
            // so [from, to] acts as an inclusive range with to stretched to the end of its day.
            if (value != null && filterOperator ==  FilterOperator.Contains)
            {
                // Strings are excluded so text is not split into characters; a collection of any
                // other length keeps Contains, which then produces no condition.
                objectSet = value is string ? null : (value as System.Collections.IEnumerable)?.Cast<object>().ToList();
                if (objectSet != null && objectSet.Count==2)
                {
                    filterOperator = FilterOperator.Between;
                    value = objectSet[0];
                    secondValue = objectSet[1];
                }
            }
            switch (filterOperator)
            {
                case FilterOperator.Between:
                    // The upper bound is moved to 23:59:59 of its day so rows from the whole last
                    // day are included.
                    if (value != null && secondValue != null)
                        return $"{fieldExpression} BETWEEN {FormatSqlValue(value)} AND {FormatSqlValue(EndOfDay(secondValue))}";
                    break;
                case FilterOperator.DateGreaterThanOrEqual:
                    // The lower bound is used as given, with no time adjustment.
                    if (value != null)
                        return fieldExpression + " >=" + FormatSqlValue(value);
                    break;
                case FilterOperator.DateLessThanOrEqual:
                    if (value != null)
                        return fieldExpression + " <=" + FormatSqlValue(EndOfDay(value));
                    break;
                case FilterOperator.IsNotEmpty:
                    // The date empty checks test only NULL, with no empty-string comparison as in
                    // the text builder.
                    return fieldExpression + " IS NOT NULL ";
                case FilterOperator.IsEmpty:
                    return fieldExpression + " IS   NULL ";
            }

            // Any other operator, or a missing bound, yields no condition.
            return null;
        }

        /// <summary>
        /// 当天的最后一秒（23:59:59），日期字符串直接拼接
        /// </summary>
        private static object EndOfDay(object value)
        {
            // A DateTime keeps its date and gets the time 23:59:59; any other value gets "
            // 23:59:59" appended to its string form.
            return value is DateTime date ? date.Date.Add(new TimeSpan(23, 59, 59)) : value + " 23:59:59";
        }

        /// <summary>
        /// 格式化SQL值
        /// </summary>
        private static string FormatSqlValue(object value)
        {
            // Null becomes the bare SQL keyword NULL, unquoted.
            if (value == null)
                return "NULL";

            // 字符串类型需要转义并加引号
            if (value is string strValue)
                return $"'{EscapeSqlString(strValue)}'";

            // 日期类型加引号
            if (value is DateTime dateValue)
                return $"'{dateValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)}'";

            // 布尔类型处理
            if (value is bool boolValue)
                return boolValue ? "'t'" : "'f'";

            // 数字类型直接返回
            if (value is byte || value is sbyte || value is short || value is ushort ||
                value is int || value is uint || value is long || value is ulong)
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

            // 浮点数类型直接返回
            if (value is float || value is double || value is decimal)
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

            // 其他类型转为字符串并转义
            return $"'{EscapeSqlString(value.ToString())}'";
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string EscapeSqlString(string input)
        {
            // Null or empty input is returned unchanged, so an empty string still renders as ''.
            if (string.IsNullOrEmpty(input))
                return input;
            // Only single quotes are doubled, e.g. it's becomes it''s; no other character is
            // changed.
            return input.Replace("'", "''");
        }

        /// <summary>
        /// 调用Where方法并应用SQL条件
        /// </summary>
        private static object CallWhereSql(object query, string sqlCondition, bool isDebug)
        {
            // Looks up a public Where(string, object) on the runtime query type by exact parameter
            // types. The second argument is passed as null, so the condition text carries no bound
            // parameters.
            var whereWithParamsMethod = query.GetType().GetMethod("Where",
                new Type[] { typeof(string), typeof(object) });

            if (whereWithParamsMethod != null)
            {
                if (isDebug)
                {
                    Console.WriteLine($"使用Where(string, object)执行SQL: {sqlCondition}");
                }
                return whereWithParamsMethod.Invoke(query, new object[] { sqlCondition, null });
            }

            // When the type has no such overload, the query is returned unchanged and the
            // condition is lost without any message.
            return query;
        }

        /// <summary>
        /// 应用排序条件
        /// </summary>
        private static object ApplySorting(object query, List<SortCondition> sorts, DynamicTableConfig tableMetadata, DynamicQueryRequest request)
        {
            // With no sorts, both the query and request.Sorts stay untouched.
            if (sorts == null || sorts.Count == 0)
                return query;

            // 按优先级排序应用排序条件
            foreach (var sort in sorts.OrderBy(s => s.Priority).ToList())
            {
                // 验证字段是否存在于DTO类型中
                if (tableMetadata.FieldDict.TryGetValue(sort.FieldName, out var fieldInfo))
                {
                    // 列名字段是否支持排序
                    if (tableMetadata.SysSortFields.Contains(sort.FieldName))
                    {
                        // A sort is kept only if its field exists in FieldDict and is listed in
                        // SysSortFields. Kept sorts are appended in ascending Priority order using
                        // the configured FieldName, and any direction other than Ascending becomes
                        // desc.
                        request.Sorts.Add(new PagingSort() { Order = sort.Direction == SortDirection.Ascending ? "asc" : "desc", Field = fieldInfo.FieldName});
                    }
                }
            }
            // The query itself comes back untouched; the PagingSort entries take effect wherever
            // request.Sorts is read.
            return query;
        }

        /// <summary>
        /// 获取指定类型的表别名
        /// </summary>
        private static string GetTableAliasForField(Type tableType, DynamicTableConfig tableConfig, object? query = null)
        {
            // The alias comes from the table's position among the query's generic arguments, e.g.
            // index 0 gives a and index 2 gives c.
            var queryTables = ExtractTableTypesFromQuery(query);
            if (queryTables != null && queryTables.Count > 0)
            {
                int index = queryTables.IndexOf(tableType);
                if (index >= 0)
                {
                    // This relies on the select naming its tables a, b, c in the same order as its
                    // type arguments.
                    return ((char)('a' + index)).ToString();
                }
            }
            // A table that is not part of the query throws instead of falling back to a default
            // alias; tableConfig plays no part in the lookup.
            throw new Exception("获取别名有误 " + tableType.FullName + " 在主查询里未找到 ");
        }

        /// <summary>
        /// 从查询对象中提取表类型 - 通过泛型参数获取
        /// </summary>
        private static List<Type>? ExtractTableTypesFromQuery(object? query)
        {
            // A null query gives null, which callers treat as having no tables.
            if (query == null)
                return null;

            // 获取查询对象的实际类型
            return query.GetType().GenericTypeArguments.ToList();
        }
        #endregion
    }
}
