// FreeSql 的替身：为 RALVAVEX.FreesqlContext 编写，各元数查询共用的核心；表按顺序取别名 a, b, c…
using System.Globalization;
using System.Linq.Expressions;
using Dapper;

namespace FreeSql.Internal
{
    /// <summary>
    /// Unlike FreeSql, which translates general lambda expressions, this stub accepts only plain
    /// member access, optionally converted, in select lambdas and throws NotSupportedException
    /// otherwise. In global filters it understands only comparisons, AND, OR, conversions, member
    /// access and values it can evaluate.
    /// </summary>
    public abstract class Select0Provider<TSelect> where TSelect : class
    {
        private static readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.Equal, "=" }, { ExpressionType.NotEqual, "<>" },
            { ExpressionType.GreaterThan, ">" }, { ExpressionType.GreaterThanOrEqual, ">=" },
            { ExpressionType.LessThan, "<" }, { ExpressionType.LessThanOrEqual, "<=" },
            { ExpressionType.AndAlso, "AND" }, { ExpressionType.OrElse, "OR" }
        };

        private readonly FreeSqlCore _orm;
        private readonly Type[] _tables;
        private readonly List<string> _where = new List<string>();
        private readonly List<string> _orderBy = new List<string>();
        private readonly DynamicParameters _parms = new DynamicParameters();
        private string _withSql;
        private int _skip, _limit;

        internal Select0Provider(FreeSqlCore orm, params Type[] tables)
        {
            _orm = orm;
            _tables = tables;
        }

        public TSelect Where(string sql, object parms = null)
        {
            _where.Add($"({sql})");
            if (parms != null) _parms.AddDynamicParams(parms);
            return this as TSelect;
        }

        public TSelect WithSql(string sql)
        {
            _withSql = sql;
            return this as TSelect;
        }

        public TSelect OrderBy(string sql)
        {
            _orderBy.Add(sql);
            return this as TSelect;
        }

        /// <summary>
        /// 按属性名排序，"b.Name" 指第二个表的属性
        /// </summary>
        public TSelect OrderByPropertyName(string property, bool isAscending = true)
        {
            var dot = property.IndexOf('.');
            var index = dot < 0 ? 0 : Enumerable.Range(0, _tables.Length).FirstOrDefault(i => Alias(i) == property[..dot], -1);
            var column = (index < 0 ? null : Column(index, property[(dot + 1)..]))
                         ?? throw new ArgumentException($"查询中找不到属性 {property}");
            _orderBy.Add(isAscending ? column : column + " DESC");
            return this as TSelect;
        }

        public TSelect Count(out long count)
        {
            count = _orm.ExecuteAsync(CurdType.Select, $"SELECT count(1) FROM {From()}{WhereSql()}",
                (connection, sql) => connection.ExecuteScalarAsync<long>(sql, _parms)).GetAwaiter().GetResult();
            return this as TSelect;
        }

        public TSelect Page(int pageNumber, int pageSize)
        {
            _skip = Math.Max(0, pageNumber - 1) * pageSize;
            _limit = pageSize;
            return this as TSelect;
        }

        public Task<List<TDto>> ToListAsync<TDto>()
        {
            return QueryAsync<TDto>(Sql(DtoFields(typeof(TDto))));
        }

        protected Task<List<TReturn>> ToListCoreAsync<TReturn>(LambdaExpression select)
        {
            return QueryAsync<TReturn>(ToSqlCore(select));
        }

        /// <summary>
        /// 成员绑定取所绑定的列；无绑定的 new 取同名属性；单个成员取该列
        /// </summary>
        protected string ToSqlCore(LambdaExpression select)
        {
            return Sql(select.Body switch
            {
                MemberInitExpression { Bindings.Count: > 0 } init => string.Join(", ", init.Bindings.Cast<MemberAssignment>()
                    .Select(b => $"{Column(b.Expression, select.Parameters)} as \"{b.Member.Name}\"")),
                NewExpression or MemberInitExpression => DtoFields(select.ReturnType),
                _ => Column(select.Body, select.Parameters)
            });
        }

        private async Task<List<T>> QueryAsync<T>(string sql)
        {
            return (await _orm.ExecuteAsync(CurdType.Select, sql, (connection, text) => connection.QueryAsync<T>(text, _parms))).ToList();
        }

        private static string Alias(int index)
        {
            return ((char)('a' + index)).ToString();
        }

        private string Column(int index, string property)
        {
            var column = _orm.Columns(_tables[index]).FirstOrDefault(c => c.Property.Name.Equals(property, StringComparison.OrdinalIgnoreCase));
            return column == null ? null : $"{Alias(index)}.\"{column.Name}\"";
        }

        private string Column(Expression expression, IList<ParameterExpression> parameters)
        {
            if (expression is UnaryExpression { NodeType: ExpressionType.Convert } unary) expression = unary.Operand;
            if (expression is MemberExpression { Expression: ParameterExpression parameter } member)
                return Column(parameters.IndexOf(parameter), member.Member.Name);
            throw new NotSupportedException($"FreeSql 替身不支持的选择：{expression}");
        }

        private string DtoFields(Type dto)
        {
            if (_withSql != null) return "a.*";
            return string.Join(", ", dto.GetProperties()
                .Select(p => (p.Name, Column: Enumerable.Range(0, _tables.Length).Select(i => Column(i, p.Name)).FirstOrDefault(c => c != null)))
                .Where(f => f.Column != null)
                .Select(f => $"{f.Column} as \"{f.Name}\""));
        }

        private string From()
        {
            return _withSql != null
                ? $"({_withSql}) a"
                : string.Join(", ", _tables.Select((t, i) => $"\"{t.Name}\" {Alias(i)}"));
        }

        private string WhereSql()
        {
            var filters = _where.Concat(_tables.SelectMany((type, i) => _orm.GlobalFilter.Filters
                .Where(f => f.EntityType.IsAssignableFrom(type) && f.Condition())
                .Select(f => FilterSql(f.Where.Body, i)))).ToList();
            return filters.Count == 0 ? "" : " WHERE " + string.Join(" AND ", filters);
        }

        private string Sql(string fields)
        {
            var sql = $"SELECT {fields} FROM {From()}{WhereSql()}";
            if (_orderBy.Count > 0) sql += " ORDER BY " + string.Join(", ", _orderBy);
            // Paging is always written as LIMIT and OFFSET whatever the provider, whereas FreeSql
            // emits each database's own paging syntax.
            if (_limit > 0) sql += $" LIMIT {_limit}";
            if (_skip > 0) sql += $" OFFSET {_skip}";
            return sql;
        }

        /// <summary>
        /// 全局过滤器的表达式转为第 index 个表上的 SQL
        /// </summary>
        private string FilterSql(Expression expression, int index)
        {
            switch (expression)
            {
                case BinaryExpression binary when Operators.TryGetValue(binary.NodeType, out var op):
                    return $"({FilterSql(binary.Left, index)} {op} {FilterSql(binary.Right, index)})";
                case UnaryExpression { NodeType: ExpressionType.Convert } unary:
                    return FilterSql(unary.Operand, index);
                case MemberExpression { Expression: ParameterExpression } member:
                    return Column(index, member.Member.Name);
            }

            return Expression.Lambda(expression).Compile().DynamicInvoke() switch
            {
                null => "NULL",
                bool value => value ? "true" : "false",
                string value => $"'{value.Replace("'", "''")}'",
                var value => Convert.ToString(value, CultureInfo.InvariantCulture)
            };
        }
    }
}
