/*
 * Declares the attributes that describe DTOs to the dynamic table feature. A class-level code
 * groups DTOs into one table configuration, and property-level attributes map each property to an
 * entity column and mark it for filtering, sorting, display or display only. SupportedOperators
 * sits on FilterType enum fields to list the operators each type allows, and EnumLanguage tags an
 * enum with a language code. The attributes only hold values; no code here reads them.
 */
namespace RALVAVEX.DTO.Models.DynamicTables.Attributes
{
    /// <summary>
    /// DTO 属性到表字段的映射
    /// </summary>
    public interface IFieldMapAttribute
    {
        /// <summary>
        /// 字段所在的表（实体类型）
        /// </summary>
        Type TableType { get; }

        /// <summary>
        /// 实体属性名，为空时取 DTO 属性名
        /// </summary>
        string FieldName { get; }

        string DisplayName { get; }

        /// <summary>
        /// 是否为子表字段（由子查询过滤）
        /// </summary>
        bool IsSubTable { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class FieldMapAttribute : Attribute, IFieldMapAttribute
    {
        /// <summary>
        /// TableType and DisplayName are the required constructor arguments. FieldName and
        /// IsSubTable can only be set as named arguments, as in FieldMap(typeof(Category), "分类",
        /// FieldName = "Name").
        /// </summary>
        public FieldMapAttribute(Type tableType, string displayName)
        {
            TableType = tableType;
            DisplayName = displayName;
        }

        public Type TableType { get; }

        /// <summary>
        /// Null means the DTO property name is used as the entity property name.
        /// </summary>
        public string FieldName { get; set; }

        public string DisplayName { get; }

        public bool IsSubTable { get; set; }
    }

    /// <summary>
    /// 关联主键：子查询结果按它过滤
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RelationKeyAttribute : Attribute
    {
    }

    /// <summary>
    /// 可过滤字段，FilterType 为 None 时按属性类型推断
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FilterAttribute : Attribute
    {
        /// <summary>
        /// Left unset, this is FilterType.None, the enum's zero value.
        /// </summary>
        public FilterType FilterType { get; set; }

        public bool IsMultiple { get; set; }

        public int FilterSort { get; set; }

        /// <summary>
        /// 限定为过滤类型所支持操作符中的这些
        /// </summary>
        public FilterOperator[] CustomOperators { get; set; }

        public DropDownType DropDownType { get; set; }

        /// <summary>
        /// 是否为页面默认过滤字段，按 FilterGroup 分组
        /// </summary>
        public bool IsDefaultFilter { get; set; }

        public string FilterGroup { get; set; }

        /// <summary>
        /// Holds raw integer enum values, so the numbers must match the target enum's underlying
        /// values.
        /// </summary>
        public int[] IgnoreEnumValues { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SortableAttribute : Attribute
    {
        /// <summary>
        /// Defaults to true, so a bare [Sortable] marks the property sortable. Setting it false
        /// keeps the attribute's other values but turns sorting off.
        /// </summary>
        public bool IsSortable { get; set; } = true;

        public int Priority { get; set; }

        public bool IsDefaultSort { get; set; }

        public bool DefaultValueIsAsc { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayAttribute : Attribute
    {
        public bool IsVisible { get; set; } = true;

        public int DisplayOrder { get; set; }

        public int Width { get; set; }

        public string FixedType { get; set; }

        public string Format { get; set; }
    }

    /// <summary>
    /// 计算字段：只显示，不过滤、不排序
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComputedAttribute : Attribute
    {
        public bool IsVisible { get; set; } = true;

        public int DisplayOrder { get; set; }

        public int Width { get; set; }

        public string FixedType { get; set; }
    }

    /// <summary>
    /// 动态表代码，同一代码下的主 DTO 与子查询 DTO 组成一张表配置
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicTableAttribute : Attribute
    {
        public DynamicTableAttribute(string dynamicCode)
        {
            DynamicCode = dynamicCode;
        }

        public string DynamicCode { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SupportedOperatorsAttribute : Attribute
    {
        /// <summary>
        /// The params array lets the attribute list operators inline. With no arguments, Operators
        /// is an empty array, not null.
        /// </summary>
        public SupportedOperatorsAttribute(params FilterOperator[] operators)
        {
            Operators = operators;
        }

        public FilterOperator[] Operators { get; }
    }

    /// <summary>
    /// 枚举的多语言代码
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class EnumLanguageAttribute : Attribute
    {
        public EnumLanguageAttribute(string code)
        {
            Code = code;
        }

        public string Code { get; }
    }
}
