// FreeSql 的替身：为 RALVAVEX.FreesqlContext 编写，连接、Aop 事件、全局过滤器与插入。
using System.Collections.Concurrent;
using System.Data.Common;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using Dapper;
using FreeSql.Aop;
using FreeSql.DataAnnotations;
using FreeSql.Internal.Model;
using Microsoft.Data.Sqlite;
using Npgsql;

namespace FreeSql.Internal
{
    internal partial class FreeSqlCore : IFreeSql
    {
        private readonly DataType _dataType;
        private readonly string _connectionString;
        private readonly ConcurrentDictionary<Type, List<ColumnInfo>> _columns = new ConcurrentDictionary<Type, List<ColumnInfo>>();

        public FreeSqlCore(DataType dataType, string connectionString)
        {
            _dataType = dataType;
            _connectionString = connectionString;
        }

        public AopProvider Aop { get; } = new AopProvider();

        public GlobalFilter GlobalFilter { get; } = new GlobalFilter();

        public IInsert<T1> Insert<T1>(T1 source)
        {
            return new InsertProvider<T1>(this, source);
        }

        /// <summary>
        /// 实体的列，每个属性首次使用时触发一次 ConfigEntityProperty
        /// </summary>
        internal List<ColumnInfo> Columns(Type type)
        {
            return _columns.GetOrAdd(type, t => t.GetProperties().Where(p => p.CanRead && p.CanWrite).Select(p =>
            {
                var e = new ConfigEntityPropertyEventArgs
                {
                    Property = p,
                    ModifyResult = new ColumnAttribute { Name = p.GetCustomAttribute<ColumnAttribute>()?.Name ?? p.Name }
                };
                Aop.ConfigEntityProperty?.Invoke(this, e);
                return new ColumnInfo { Property = p, Name = e.ModifyResult.Name, MapType = e.ModifyResult.MapType };
            }).ToList());
        }

        /// <summary>
        /// 执行一条语句：CurdBefore、TraceBefore、CommandBefore（其 CommandText 即执行的语句）、TraceAfter、CurdAfter
        /// </summary>
        internal async Task<T> ExecuteAsync<T>(CurdType curdType, string sql, Func<DbConnection, string, Task<T>> run)
        {
            Aop.CurdBefore?.Invoke(this, new CurdBeforeEventArgs { CurdType = curdType, Sql = sql });
            var trace = new TraceBeforeEventArgs { Operation = curdType.ToString() };
            Aop.TraceBefore?.Invoke(this, trace);
            var watch = Stopwatch.StartNew();
            Exception exception = null;
            try
            {
                // This stub only connects to PostgreSQL and Sqlite and throws
                // NotSupportedException for MySql and SqlServer, which FreeSql supports through
                // its provider packages.
                await using DbConnection connection = _dataType switch
                {
                    DataType.PostgreSQL => new NpgsqlConnection(_connectionString),
                    DataType.Sqlite => new SqliteConnection(_connectionString),
                    _ => throw new NotSupportedException($"FreeSql 替身只支持 PostgreSQL 与 Sqlite，不支持 {_dataType}")
                };
                await connection.OpenAsync();
                await using var command = connection.CreateCommand();
                command.CommandText = sql;
                Aop.CommandBefore?.Invoke(this, new CommandBeforeEventArgs { Command = command });
                return await run(connection, command.CommandText);
            }
            catch (Exception ex)
            {
                exception = ex;
                throw;
            }
            finally
            {
                Aop.TraceAfter?.Invoke(this, new TraceAfterEventArgs
                {
                    Identifier = trace.Identifier, Operation = trace.Operation, Remark = sql,
                    Exception = exception, ElapsedMilliseconds = watch.ElapsedMilliseconds
                });
                Aop.CurdAfter?.Invoke(this, new CurdAfterEventArgs { CurdType = curdType, Sql = sql, ElapsedMilliseconds = watch.ElapsedMilliseconds });
            }
        }
    }

    /// <summary>
    /// 全局过滤器：条件成立时，对每个查询中该类型的表追加 where
    /// </summary>
    public class GlobalFilter
    {
        internal readonly List<(Type EntityType, Func<bool> Condition, LambdaExpression Where)> Filters = new();

        /// <summary>
        /// The name argument is ignored in this stub. In FreeSql the name identifies the filter, so
        /// a query can disable it by name.
        /// </summary>
        public GlobalFilter ApplyIf<TEntity>(string name, Func<bool> condition, Expression<Func<TEntity, bool>> where)
        {
            Filters.Add((typeof(TEntity), condition, where));
            return this;
        }
    }

    internal class InsertProvider<T1> : IInsert<T1>
    {
        private readonly FreeSqlCore _orm;
        private readonly T1 _source;

        public InsertProvider(FreeSqlCore orm, T1 source)
        {
            _orm = orm;
            _source = source;
        }

        public Task<int> ExecuteAffrowsAsync()
        {
            var columns = _orm.Columns(typeof(T1));
            var parms = new DynamicParameters();
            for (var i = 0; i < columns.Count; i++)
            {
                var e = new AuditValueEventArgs { Property = columns[i].Property, Value = columns[i].Property.GetValue(_source) };
                _orm.Aop.AuditValue?.Invoke(this, e);
                parms.Add("p" + i, e.Value is Enum value
                    ? (columns[i].MapType == null ? value.ToString() : Convert.ChangeType(value, columns[i].MapType))
                    : e.Value);
            }

            var sql = $"INSERT INTO \"{typeof(T1).Name}\" ({string.Join(", ", columns.Select(c => $"\"{c.Name}\""))}) " +
                      $"VALUES ({string.Join(", ", columns.Select((_, i) => "@p" + i))})";
            return _orm.ExecuteAsync(CurdType.Insert, sql, (connection, text) => connection.ExecuteAsync(text, parms));
        }
    }
}
