/*
 * Builds and caches per-culture table configurations for DTO types found by reflection. When the
 * class is first initialized, it scans the loaded assemblies whose names match a pattern. It
 * groups concrete dynamic or sub-query DTO classes by the DynamicCode on their
 * DynamicTableAttribute. It also maps each FilterType member to the operators declared on its
 * SupportedOperatorsAttribute. GetTableConfigByDynamicCode merges the annotated properties of a
 * code's types, main DTOs before sub-query DTOs, into one field dictionary. From that dictionary
 * it derives the filter, sort, visibility and default-sort lists, renumbers their orders, and
 * caches the result under the code and the UI culture.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.DTO.Models.DynamicTables.Attributes;
using RALVAVEX.Utility.Extensions;
using RALVAVEX.Utility.Helpers;

namespace RALVAVEX.FreesqlContext.DynamicTables;

/// <summary>
/// 元数据缓存管理器 - 支持多语言场景
/// </summary>
public static class DynamicTableCache
{
    /// <summary>
    /// 缓存key格式：DynamicCode#Culture
    /// </summary>
    private static readonly ConcurrentDictionary<string, DynamicTableConfig> _localizedMetadataCache =
        new ConcurrentDictionary<string, DynamicTableConfig>();

    /// <summary>
    /// Built once by the static initializer, so only assemblies already loaded in the AppDomain at
    /// that moment contribute types.
    /// </summary>
    private static readonly ConcurrentDictionary<string, List<Type>> _dynamicCodeTypesCache =
        InitDynamicCodeTypeCache();

    /// <summary>
    /// Holds one entry per FilterType member; members without SupportedOperatorsAttribute map to an
    /// empty array.
    /// </summary>
    private static readonly ConcurrentDictionary<FilterType, FilterOperator[]>
        _filterTypeOperatorCache = InitFilterTypeOperatorCache();

    /// <summary>
    /// English labels used by GetSupportedOperators for non-Chinese cultures; it reads them with
    /// the indexer, so every operator that reaches it needs an entry here.
    /// </summary>
    public static Dictionary<FilterOperator, string> _filterOperatorTranslations = InitFilterOperatorTranslations();

    private static ConcurrentDictionary<FilterType, FilterOperator[]> InitFilterTypeOperatorCache()
    {
        var cache = new ConcurrentDictionary<FilterType, FilterOperator[]>();

        foreach (var type in Enum.GetValues(typeof(FilterType)).Cast<FilterType>())
        {
            var fieldInfo = typeof(FilterType).GetField(type.ToString());
            if (fieldInfo != null)
            {
                var attr = fieldInfo.GetCustomAttribute<SupportedOperatorsAttribute>();
                // With no attribute the type gets no operators, so IsOperatorSupported returns
                // false for every operator of that type.
                var operators = attr?.Operators ?? Array.Empty<FilterOperator>();
                cache.TryAdd(type, operators);
            }
        }

        return cache;
    }

    private static Dictionary<FilterOperator, string> InitFilterOperatorTranslations()
    {
        return new Dictionary<FilterOperator, string>
        {
            { FilterOperator.Equal, "Equal" },
            { FilterOperator.NotEqual, "Not Equal" },
            { FilterOperator.GreaterThan, "Greater Than" },
            { FilterOperator.GreaterThanOrEqual, "Greater Than or Equal" },
            { FilterOperator.LessThan, "Less Than" },
            { FilterOperator.LessThanOrEqual, "Less Than or Equal" },
            { FilterOperator.Contains, "Contains" },
            { FilterOperator.StartsWith, "Starts With" },
            { FilterOperator.EndsWith, "Ends With" },
            { FilterOperator.IsEmpty, "Is Empty" },
            { FilterOperator.IsNotEmpty, "Is Not Empty" },
            { FilterOperator.Range, "Range" },
            { FilterOperator.Before, "Before" },
            { FilterOperator.Later, "Later" }
        };
    }

    internal static IReadOnlyList<DictDataServiceModel> GetSupportedOperators(FilterType filterType,
        FilterOperator[] customOperator)
    {
        // An unknown filter type yields an empty list rather than an exception.
        if (!_filterTypeOperatorCache.TryGetValue(filterType, out var operators))
            return Array.Empty<DictDataServiceModel>();
        // A null or empty customOperator applies no restriction; otherwise the result is the
        // intersection, kept in the cached order, e.g. cached [Equal, Contains, StartsWith] with
        // custom [StartsWith, Equal] gives [Equal, StartsWith].
        if (customOperator is { Length: > 0 })
        {
            operators = operators.Where(c => customOperator.Contains(c)).ToArray();
        }

        var currentCultureName = Thread.CurrentThread.CurrentUICulture.Name;
        // Only an empty culture name or exactly "zh-cn" (any case) gets the display-name labels;
        // "zh-TW" or "en-US" fall to the English dictionary.
        var isCn = string.IsNullOrWhiteSpace(currentCultureName) || currentCultureName.Equals("zh-cn", StringComparison.OrdinalIgnoreCase);
        return operators.Select(c => new DictDataServiceModel
        {
            DictLabel = isCn ? c.GetDisplayNameByCultureInfo() : _filterOperatorTranslations[c],
            DictValue = c
        }).ToArray();
    }

    /// <summary>
    /// 判断指定操作符是否被支持
    /// </summary>
    public static bool IsOperatorSupported(FilterType filterType, FilterOperator filterOperator)
    {
        return _filterTypeOperatorCache.TryGetValue(filterType, out var ops) && ops.Contains(filterOperator);
    }

    // 初始化动态代码类型缓存（仅执行一次）
    internal static ConcurrentDictionary<string, List<Type>> InitDynamicCodeTypeCache()
    {
        // Matches names like "RALVAVEX.Sales.DTO" or "RALVAVEX.Sales.Repository"; "RALVAVEX.DTO"
        // does not match because a segment is required between the prefix and the suffix.
        var assemblyNamePattern = new Regex(@"^RALVAVEX\..+\.(DTO|Repository)$", RegexOptions.Compiled);
        var domainAssemblies = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetName().Name != null && assemblyNamePattern.IsMatch(a.GetName().Name!))
            .ToList();

        var cache = new ConcurrentDictionary<string, List<Type>>();

        foreach (var assembly in domainAssemblies)
        {
            // Only non-abstract classes deriving, directly or indirectly, from BaseDynamicDto or
            // BaseSubQueryDto are considered.
            var dtoTypes = assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract
                                      && (t.IsSubclassOf(typeof(BaseDynamicDto)) ||
                                          t.IsSubclassOf(typeof(BaseSubQueryDto))));

            foreach (var dtoType in dtoTypes)
            {
                var attribute = dtoType.GetCustomAttribute<DynamicTableAttribute>();
                if (attribute != null)
                {
                    // Several types may share one code; they are appended in assembly and type
                    // enumeration order, and the lookup later reorders them.
                    cache.GetOrAdd(attribute.DynamicCode, _ => new List<Type>()).Add(dtoType);
                }
            }
        }

        return cache;
    }

    /// <summary>
    /// 根据动态代码和当前上下文获取本地化的表配置
    /// </summary>
    /// <param name="dynamicCode">动态代码</param>
    /// <param name="isDebugger">是否是调试模式</param>
    /// <returns>表配置</returns>
    public static DynamicTableConfig GetTableConfigByDynamicCode(string dynamicCode, bool isDebugger = false)
    {
        // The key combines code and UI culture, e.g. "Orders#en-US", with an empty culture name
        // treated as "zh-CN". isDebugger only skips the cache read. Because TryAdd never
        // overwrites, a debug rebuild returns a fresh config while an existing cached entry stays
        // unchanged. The stable OrderBy puts sub-query types last, so main DTO fields win on
        // duplicates.
        var currentCulture = CultureInfo.CurrentUICulture.Name;
        if (string.IsNullOrWhiteSpace(dynamicCode))
            throw new ArgumentException("动态代码不能为空", nameof(dynamicCode));

        // 提供默认值
        if (string.IsNullOrWhiteSpace(currentCulture))
            currentCulture = "zh-CN";

        // 组合缓存key：DynamicCode#Culture
        string cacheKey = $"{dynamicCode}#{currentCulture}";

        // 检查缓存
        if (!isDebugger && _localizedMetadataCache.TryGetValue(cacheKey, out var localizedMetadata))
            return localizedMetadata;

        // 根据动态代码获取对应的类型列表
        if (!_dynamicCodeTypesCache.TryGetValue(dynamicCode, out var types) || types == null || types.Count == 0)
            throw new ArgumentException($"未找到动态代码 '{dynamicCode}' 对应的DTO类型");

        // 提取本地化元数据并创建新的表配置
        var tableConfig = ExtractTableConfigByTypes(types.OrderBy(t => IsSubQueryDtoType(t) ? 1 : 0).ToList());

        // 缓存本地化结果
        _localizedMetadataCache.TryAdd(cacheKey, tableConfig);

        // Concurrent first calls for the same key may each build a config; callers can receive
        // different instances, but only the first added is cached.
        return tableConfig;
    }

    /// <summary>
    /// 内部方法：按Type重新创建元数据树（支持本地化文本）
    /// </summary>
    /// <param name="dtoTypes">DTO类型</param>
    /// <returns>表配置</returns>
    private static DynamicTableConfig ExtractTableConfigByTypes(List<Type> dtoTypes)
    {
        // 提取属性映射
        var fieldInfoMap = new Dictionary<string, TableFieldInfo>();
        // Types are merged in the given order; a property name already present is kept, so an
        // earlier type's definition wins.
        foreach (var type in dtoTypes)
        {
            // Each type's fields come keyed by DtoPropertyName, the same key used for the merge.
            foreach (var fieldInfo in ExtractFieldDictByType(type))
            {
                // 当前字段存在则跳过，以一级菜单Dto中配置优先
                if (!fieldInfoMap.ContainsKey(fieldInfo.Key))
                {
                    fieldInfoMap[fieldInfo.Key] = fieldInfo.Value;
                }
            }
        }

        // DtoType is the first type in the list, which is a main DTO whenever the code has one.
        var res = new DynamicTableConfig()
        {
            DtoType = dtoTypes.First(),
            FieldDict = fieldInfoMap
        };

        var fieldList = fieldInfoMap.Values.ToList();

        // Filterable fields exclude FilterType.None and relation keys. FilterSort is rewritten in
        // place on the same TableFieldInfo objects stored in FieldDict.
        var queryList = ApplyEnumeratedSorting(fieldList.Where(f => f.FilterType is not FilterType.None
                                                                    && !f.IsRelationKey),
            f => f.FilterSort, (f, order) => f.FilterSort = order);

        res.SysFilterFields = queryList.Select(f => f.DtoPropertyName).ToList();

        // Built from IsDefaultFilter alone, independent of the FilterType exclusions applied to
        // SysFilterFields.
        res.PageDefaultFilterFields = GetPageDefaultFilterFields(fieldList);

        // Sortable fields keep the dictionary's enumeration order; no sort key is applied.
        res.SysSortFields = fieldList.Where(f => f.IsSortable)
            .Select(f => f.DtoPropertyName)
            .ToList();

        // 构建响应体的树状结构
        var responseList = ApplyEnumeratedSorting(fieldList.Where(f => f.IsConfigVisible),
            f => f.DisplayOrder, (f, order) => f.DisplayOrder = order);

        var defaultVisibleFields = responseList.Select(c => new FieldDisplayConfig()
        {
            FieldName = c.DtoPropertyName, IsVisible = c.IsVisible, Width = c.GetDefaultWidth(), Fixed = c.FixedType,
            FilterType = c.FilterType, Format = c.Format
        }).ToList();

        res.SysVisibleFields = defaultVisibleFields.Select(c => c.FieldName).ToList();
        res.DefaultVisibleFields = defaultVisibleFields;

        // Default sorts are ordered by SortablePriority and use FieldName rather than
        // DtoPropertyName, unlike the other lists.
        res.DefaultSorts = fieldList.Where(c => c.IsDefaultSort)
            .OrderBy(c => c.SortablePriority)
            .Select(c =>
                new SortCondition()
                {
                    FieldName = c.FieldName, Direction = c.DefaultValueIsAsc ? SortDirection.Asc : SortDirection.Desc,
                    Priority = c.SortablePriority
                })
            .ToList();

        return res;
    }

    private static bool IsSubQueryDtoType(Type? type)
    {
        return type is not null && type.IsSubclassOf(typeof(BaseSubQueryDto));
    }

    private static List<FieldGroupFilter> GetPageDefaultFilterFields(List<TableFieldInfo> fieldList)
    {
        // A blank FilterGroup is grouped as "default". Groups are ordered by name with the default
        // string comparer.
        var defaultFilterQueryGroups = fieldList.Where(f => f.IsDefaultFilter)
            .Select(f => new
                {
                    FilterGroup = f.FilterGroup.IsEmpty() ? "default" : f.FilterGroup,
                    f.FilterType,
                    f.FilterDisplayOrder,
                    QueryKey = f.DtoPropertyName,
                    f.FieldDisplayName,
                    f.FieldName
                }).GroupBy(f => f.FilterGroup)
            .ToDictionary(g => g.Key, g => g.ToList()).OrderBy(c => c.Key);

        var pageDefaultFilterGroups = new List<FieldGroupFilter>();
        foreach (var config in defaultFilterQueryGroups)
        {
            // Within a group, fields are ordered by FilterDisplayOrder, and the first one becomes
            // the group's SelectField.
            var childField = config.Value.OrderBy(c => c.FilterDisplayOrder)
                .Select(c => new FieldDisplayConfig()
                {
                    FieldName = c.FieldName,
                }).ToList();

            if (childField.Any())
            {
                pageDefaultFilterGroups.Add(new FieldGroupFilter
                {
                    SelectField = childField.First().FieldName,
                    ChildrenFields = childField
                });
            }
        }

        return pageDefaultFilterGroups;
    }

    private static Dictionary<string, TableFieldInfo> ExtractFieldDictByType(Type dtoType)
    {
        // Only public instance properties carrying an IFieldMapAttribute are mapped. ToDictionary
        // throws if two of them produce the same DtoPropertyName.
        return dtoType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(HasFieldMapAttribute)
            .Select(CreateFieldInfo)
            .Where(fieldInfo => fieldInfo != null)
            .ToDictionary(fieldInfo => fieldInfo.DtoPropertyName, fieldInfo => fieldInfo);
    }

    private static bool HasFieldMapAttribute(PropertyInfo property)
    {
        var attributes = property.GetCustomAttributes(false);
        // Any attribute implementing IFieldMapAttribute qualifies, whatever its concrete type.
        return attributes.OfType<IFieldMapAttribute>().Any();
    }

    private static TableFieldInfo? CreateFieldInfo(PropertyInfo property)
    {
        // 获取字段映射特性
        var fieldMapAttribute = property.GetCustomAttributes(false).OfType<IFieldMapAttribute>().FirstOrDefault();

        // When several mapping attributes exist, the first returned by reflection supplies the
        // mapping; the remaining builder steps read the property's own attributes.
        return new TableFieldInfoBuilder(property)
            .WithFieldMapping(fieldMapAttribute)
            .WithFilter()
            .WithSort()
            .WithDisplay()
            .WithComputed()
            .Build();
    }

    /// <summary>
    /// 对字段列表应用枚举序号排序
    /// </summary>
    /// <param name="fields">字段列表</param>
    /// <param name="orderSelector">获取原始排序值的函数</param>
    /// <param name="orderSetter">重新赋值排序值的函数</param>
    /// <returns>重新排序后的字段列表</returns>
    private static IEnumerable<TableFieldInfo> ApplyEnumeratedSorting(
        this IEnumerable<TableFieldInfo> fields,
        Func<TableFieldInfo, int> orderSelector,
        Action<TableFieldInfo, int> orderSetter)
    {
        // Any enumerates the deferred query once, and the OrderBy below enumerates it again.
        if (!fields.Any())
            return fields;

        // OrderBy is stable, so fields with equal order values keep their input order.
        var sortedFields = fields.OrderBy(orderSelector).ToList();
        var currentMax = 0;

        for (int i = 0; i < sortedFields.Count; i++)
        {
            var field = sortedFields[i];
            var originalValue = orderSelector(field);

            // The running counter makes the values unique and increasing while honouring larger
            // explicit values, e.g. [0,0,2,5,5] becomes [0,1,2,5,6]; a value below the counter,
            // including a negative one, is raised to the counter.
            if (originalValue > currentMax)
            {
                currentMax = originalValue;
            }

            // The setter mutates the field object itself, so the new value persists in the cached
            // config.
            orderSetter(field, currentMax);
            currentMax++;
        }

        return sortedFields;
    }
}
