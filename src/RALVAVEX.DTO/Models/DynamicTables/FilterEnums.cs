/*
 * Defines the filter types, operators, sort directions and dropdown sources used in queries.
 * Several names share one value as aliases, for example String = Text and Between = Range.
 * Attribute lookup goes by field name, so each alias repeats its partner's attributes to read the
 * same. When a value has two names, ToString may return either name; code comparing names should
 * compare values instead.
 */
using System.ComponentModel;
using RALVAVEX.DTO.Models.DynamicTables.Attributes;
using static RALVAVEX.DTO.Models.DynamicTables.FilterOperator;

namespace RALVAVEX.DTO.Models.DynamicTables
{
    /// <summary>
    /// 过滤类型，同值的名称为不同版本的别名，特性标在每个名称上；支持的操作符即其 Sql 构建所处理的
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// None is the zero value, so an unset FilterType on a FieldFilter or FilterAttribute reads
        /// as None.
        /// </summary>
        None,
        [SupportedOperators(Equal, NotEqual, Contains, StartsWith, EndsWith, IsEmpty, IsNotEmpty)]
        Text,
        [SupportedOperators(Equal, NotEqual, Contains, StartsWith, EndsWith, IsEmpty, IsNotEmpty)]
        String = Text,
        [SupportedOperators(Equal, NotEqual, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual, FilterOperator.Range)]
        Number,
        [SupportedOperators(Equal, NotEqual)]
        Boolean,
        [SupportedOperators(Equal, NotEqual)]
        Bool = Boolean,
        [SupportedOperators(FilterOperator.Range, Later, Before, Contains, IsEmpty, IsNotEmpty)]
        Date,
        [SupportedOperators(FilterOperator.Range, Later, Before, Contains, IsEmpty, IsNotEmpty)]
        DateRange = Date,
        [SupportedOperators(Equal, NotEqual, Contains)]
        DropdownSelect,
        [SupportedOperators(Equal, NotEqual, Contains)]
        Enum = DropdownSelect,
        [SupportedOperators(Equal, NotEqual, Contains)]
        DropdownEntity,
        [SupportedOperators(Equal, NotEqual, Contains)]
        RelationKey = DropdownEntity,
        [SupportedOperators(Equal, Contains)]
        DropdownText,
        /// <summary>
        /// From here on, the types carry no SupportedOperators attribute. Their values continue
        /// after DropdownText, starting at 8.
        /// </summary>
        StringLike,
        StringStart,
        StateEnum,
        StateSystem,
        Title,
        FilterObject,
        Customize,
        Grid
    }

    /// <summary>
    /// 过滤操作符，Description 为中文名称
    /// </summary>
    public enum FilterOperator
    {
        [Description("等于")] Equal,
        [Description("等于")] Equals = Equal,
        [Description("不等于")] NotEqual,
        [Description("不等于")] NotEquals = NotEqual,
        [Description("大于")] GreaterThan,
        [Description("大于等于")] GreaterThanOrEqual,
        [Description("小于")] LessThan,
        [Description("小于等于")] LessThanOrEqual,
        [Description("包含")] Contains,
        [Description("包含")] Like = Contains,
        [Description("开头是")] StartsWith,
        [Description("结尾是")] EndsWith,
        [Description("为空")] IsEmpty,
        [Description("不为空")] IsNotEmpty,
        /// <summary>
        /// Range is the one operator that takes a second bound, read from FieldFilter.SecondValue.
        /// </summary>
        [Description("范围")] Range,
        [Description("范围")] Between = Range,
        [Description("早于")] Before,
        [Description("早于")] DateLessThanOrEqual = Before,
        [Description("晚于")] Later,
        [Description("晚于")] DateGreaterThanOrEqual = Later
    }

    /// <summary>
    /// 排序方向，Ascending 为 Asc 的别名
    /// </summary>
    public enum SortDirection
    {
        /// <summary>
        /// Asc is the zero value, so a SortCondition whose Direction is never set sorts ascending.
        /// </summary>
        Asc,
        Ascending = Asc,
        Desc
    }

    /// <summary>
    /// 下拉数据来源，Static 为枚举
    /// </summary>
    public enum DropDownType
    {
        None,
        Static
    }
}
