// FreeSql 的替身：为 RALVAVEX.FreesqlContext 编写的最小可用实现，只含本项目调用的成员，
// 在 PostgreSQL（Npgsql）与 Sqlite（Microsoft.Data.Sqlite）上真实执行 SQL，由 Dapper 映射结果。
using FreeSql.Aop;
using FreeSql.Internal;

namespace FreeSql
{
    public enum DataType
    {
        MySql, SqlServer, PostgreSQL, Sqlite
    }

    public enum FieldAliasOptions
    {
        AsProperty
    }

    public enum CurdType
    {
        Select, Insert
    }

    /// <summary>
    /// 工作单元管理器（本项目只引用类型）
    /// </summary>
    public class UnitOfWorkManager
    {
    }

    public class FreeSqlBuilder
    {
        private DataType _dataType;
        private string _connectionString;

        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString)
        {
            _dataType = dataType;
            _connectionString = connectionString;
            return this;
        }

        /// <summary>
        /// 替身的连接总是取自 ADO.NET 自身的连接池
        /// </summary>
        public FreeSqlBuilder UseAdoConnectionPool(bool value)
        {
            // The value argument is ignored in this stub. In FreeSql, true hands pooling to the
            // ADO.NET provider, while false keeps FreeSql's own pool.
            return this;
        }

        public IFreeSql<TMark> Build<TMark>()
        {
            return new FreeSqlProvider<TMark>(_dataType, _connectionString);
        }
    }

    internal class FreeSqlProvider<TMark> : FreeSqlCore, IFreeSql<TMark>
    {
        public FreeSqlProvider(DataType dataType, string connectionString) : base(dataType, connectionString)
        {
        }
    }
}

public interface IFreeSql<TMark> : IFreeSql
{
}
