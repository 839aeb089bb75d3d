/*
 * Holds the configuration derived from a DTO's attributes. It has field info keyed by DTO property
 * name, plus lists of filterable, sortable and visible field names, grouped page-default filters,
 * default visible columns and default sorts. TableFieldInfo merges what the FieldMap, Filter,
 * Sortable and Display attributes say about one property. Its only behavior is the width fallback.
 */
namespace RALVAVEX.DTO.Models.DynamicTables
{
    /// <summary>
    /// 动态表配置，由 DTO 的特性生成
    /// </summary>
    public class DynamicTableConfig
    {
        public Type DtoType { get; set; }

        /// <summary>
        /// DTO 属性名到字段信息
        /// </summary>
        public Dictionary<string, TableFieldInfo> FieldDict { get; set; }

        public List<string> SysFilterFields { get; set; }

        public List<FieldGroupFilter> PageDefaultFilterFields { get; set; }

        public List<string> SysSortFields { get; set; }

        public List<string> SysVisibleFields { get; set; }

        public List<FieldDisplayConfig> DefaultVisibleFields { get; set; }

        public List<SortCondition> DefaultSorts { get; set; }
    }

    /// <summary>
    /// 字段信息
    /// </summary>
    public class TableFieldInfo
    {
        public Type TableType { get; set; }

        public string FieldName { get; set; }

        public string DatabaseFieldName { get; set; }

        public string DtoPropertyName { get; set; }

        public Type PropertyType { get; set; }

        public string FieldDisplayName { get; set; }

        public string I18nKey { get; set; }

        public bool IsSubquery { get; set; }

        public bool IsRelationKey { get; set; }

        public FilterType FilterType { get; set; }

        public bool IsFilterable { get; set; }

        public int FilterSort { get; set; }

        public int FilterDisplayOrder { get; set; }

        public string FilterGroup { get; set; }

        public bool IsDefaultFilter { get; set; }

        public bool IsMultiple { get; set; }

        /// <summary>
        /// Label/value pairs, one per operator. This may be null, so readers such as the example
        /// guard it.
        /// </summary>
        public IReadOnlyList<DictDataServiceModel> SupportedOperators { get; set; }

        public DropDownType DropDownType { get; set; }

        public string EnumCode { get; set; }

        public int[] IgnoreEnumValues { get; set; }

        public bool IsSortable { get; set; }

        public int SortablePriority { get; set; }

        public bool IsDefaultSort { get; set; }

        public bool DefaultValueIsAsc { get; set; }

        public bool IsConfigVisible { get; set; }

        public bool IsVisible { get; set; }

        public int DisplayOrder { get; set; }

        public int Width { get; set; }

        public string FixedType { get; set; }

        public string Format { get; set; }

        /// <summary>
        /// 列宽，未设置时为 120
        /// </summary>
        public int GetDefaultWidth()
        {
            // Any width of zero or below falls back to 120. For example, Width 0 gives 120, 80
            // gives 80, and -5 gives 120.
            return Width > 0 ? Width : 120;
        }
    }

    public class FieldDisplayConfig
    {
        public string FieldName { get; set; }

        public bool IsVisible { get; set; }

        public int Width { get; set; }

        public string Fixed { get; set; }

        public FilterType FilterType { get; set; }

        public string Format { get; set; }
    }

    /// <summary>
    /// 一组页面默认过滤字段，SelectField 为默认选中的字段
    /// </summary>
    public class FieldGroupFilter
    {
        /// <summary>
        /// Names the field preselected among ChildrenFields in one filter group.
        /// </summary>
        public string SelectField { get; set; }

        public List<FieldDisplayConfig> ChildrenFields { get; set; }
    }

    public class DictDataServiceModel
    {
        public string DictLabel { get; set; }

        public object DictValue { get; set; }
    }
}
