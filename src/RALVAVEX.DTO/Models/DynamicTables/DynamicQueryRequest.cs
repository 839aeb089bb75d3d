/*
 * Carries one dynamic-table query: the table code, the paging and sorts inherited from
 * PagingBaseRequest, and per-field filters and sorts keyed by DTO property name. SubQueryResponse
 * returns the ids a sub-query matched. The two empty abstract classes serve only as base types for
 * main and sub-query DTOs.
 */
using RALVAVEX.FreesqlContext.Extensions;

namespace RALVAVEX.DTO.Models.DynamicTables
{
    /// <summary>
    /// 动态表查询请求：前端按字段传入的过滤与排序
    /// </summary>
    public class DynamicQueryRequest : PagingBaseRequest
    {
        public string DynamicCode { get; set; }

        /// <summary>
        /// 调试模式：不取缓存的表配置，并输出跳过的条件
        /// </summary>
        public bool IsDebugger { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can Add directly, as the example does.
        /// </summary>
        public List<FieldFilter> Filters { get; set; } = new List<FieldFilter>();

        public List<SortCondition> DynamicSorts { get; set; } = new List<SortCondition>();
    }

    public class FieldFilter
    {
        /// <summary>
        /// DTO 属性名
        /// </summary>
        public string FieldName { get; set; }

        public FilterType FilterType { get; set; }

        public FilterOperator Operator { get; set; }

        /// <summary>
        /// Typed as object, so the value need not match the property type. The example passes the
        /// int 10 for a decimal Price.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 范围的上限
        /// </summary>
        public object SecondValue { get; set; }
    }

    public class SortCondition
    {
        public string FieldName { get; set; }

        public SortDirection Direction { get; set; }

        public int Priority { get; set; }
    }

    /// <summary>
    /// 子查询结果：有子表过滤时，主查询只取这些关联主键
    /// </summary>
    public class SubQueryResponse
    {
        public bool HasSubFilter { get; set; }

        public List<long> BusinessIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// 主查询 DTO 的基类
    /// </summary>
    public abstract class BaseDynamicDto
    {
    }

    /// <summary>
    /// 子查询 DTO 的基类
    /// </summary>
    public abstract class BaseSubQueryDto
    {
    }
}
