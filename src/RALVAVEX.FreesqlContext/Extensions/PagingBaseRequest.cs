/*
 * Base paging request with a 1-based page index, a default size of 20, and named sorts. The two
 * SetSortFieldMapping overloads rewrite each sort's Field in place. One gives the name a response
 * type's exact property casing; the other gives the source member that a select projection binds
 * to that property, prefixed with the lambda parameter name.
 */
using System.Linq.Expressions;

namespace RALVAVEX.FreesqlContext.Extensions
{
    /// <summary>
    /// 分页请求
    /// </summary>
    public class PagingBaseRequest
    {
        /// <summary>
        /// 页码，从 1 开始
        /// </summary>
        public int PageIndex { get; set; } = 1;

        public int PageSize { get; set; } = 20;

        /// <summary>
        /// 排序，Field 为响应对象的属性名
        /// </summary>
        public List<PagingSort> Sorts { get; set; } = new List<PagingSort>();

        /// <summary>
        /// 按响应对象的属性排序：查询先转为 Sql，再作为子查询分页
        /// </summary>
        public bool UsePropertySort { get; set; }

        /// <summary>
        /// 设置排序字段映射：字段改为响应类型中同名（不区分大小写）属性的名称
        /// </summary>
        public void SetSortFieldMapping(Type responseType)
        {
            // Matching ignores case, and an unmatched name is kept as given. For example, "price"
            // becomes "Price", while "cost" stays "cost".
            foreach (var sort in Sorts)
            {
                sort.Field = responseType.GetProperties()
                    .FirstOrDefault(p => p.Name.Equals(sort.Field, StringComparison.OrdinalIgnoreCase))?.Name ?? sort.Field;
            }
        }

        /// <summary>
        /// 设置排序字段映射：字段改为查询投影中该属性所绑定的源属性，
        /// 带上 lambda 参数名作表别名（a, b, c…），如 b.Name
        /// </summary>
        public void SetSortFieldMapping(Expression selectBody)
        {
            // Only a member-init projection such as new ProductDto { ... } is handled. Anonymous
            // types or a single selected member leave every sort unchanged.
            if (selectBody is not MemberInitExpression memberInit)
                return;

            foreach (var sort in Sorts)
            {
                var binding = memberInit.Bindings.OfType<MemberAssignment>()
                    .FirstOrDefault(b => b.Member.Name.Equals(sort.Field, StringComparison.OrdinalIgnoreCase));
                // A Convert wrapper is stripped first, so a bound value type that was converted
                // still maps to its underlying member.
                var source = binding?.Expression is UnaryExpression { NodeType: ExpressionType.Convert } unary ? unary.Operand : binding?.Expression;
                // Only a direct member of a lambda parameter maps. Computed values or nested
                // chains such as a.B.C keep the original Field. For example, CategoryName = b.Name
                // turns "categoryname" into "b.Name".
                if (source is MemberExpression { Expression: ParameterExpression parameter } member)
                {
                    sort.Field = $"{parameter.Name}.{member.Member.Name}";
                }
            }
        }
    }

    /// <summary>
    /// 排序字段与方向（asc / desc）
    /// </summary>
    public class PagingSort
    {
        public string Field { get; set; }

        public string Order { get; set; }

        public bool IsAsc()
        {
            // Any Order other than "desc" in any casing counts as ascending, including null and
            // empty.
            return !"desc".Equals(Order, StringComparison.OrdinalIgnoreCase);
        }
    }
}
