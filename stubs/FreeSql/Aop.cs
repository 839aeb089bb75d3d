// FreeSql 的替身：为 RALVAVEX.FreesqlContext 编写，Aop 事件与实体特性。
using System.Data.Common;
using System.Reflection;

namespace FreeSql.Aop
{
    /// <summary>
    /// Aop 事件，由 FreeSqlCore 在每条语句前后触发
    /// </summary>
    public class AopProvider
    {
        /// <summary>
        /// These are public delegate fields, so any code can invoke or replace them directly, as
        /// the routing test does. In FreeSql they are events declared on IAop, which outside code
        /// can only subscribe to.
        /// </summary>
        public EventHandler<CurdBeforeEventArgs> CurdBefore;
        public EventHandler<CurdAfterEventArgs> CurdAfter;
        public EventHandler<CommandBeforeEventArgs> CommandBefore;
        public EventHandler<TraceBeforeEventArgs> TraceBefore;
        public EventHandler<TraceAfterEventArgs> TraceAfter;
        public EventHandler<AuditValueEventArgs> AuditValue;
        public EventHandler<ConfigEntityPropertyEventArgs> ConfigEntityProperty;
    }

    public class CurdBeforeEventArgs : EventArgs
    {
        public CurdType CurdType { get; init; }
        public string Sql { get; init; }
    }

    public class CurdAfterEventArgs : CurdBeforeEventArgs
    {
        public long ElapsedMilliseconds { get; init; }
    }

    public class CommandBeforeEventArgs : EventArgs
    {
        public DbCommand Command { get; init; }
    }

    public class TraceBeforeEventArgs : EventArgs
    {
        public Guid Identifier { get; init; } = Guid.NewGuid();
        public string Operation { get; init; }
    }

    public class TraceAfterEventArgs : TraceBeforeEventArgs
    {
        public string Remark { get; init; }
        public Exception Exception { get; init; }
        public long ElapsedMilliseconds { get; init; }
    }

    public class AuditValueEventArgs : EventArgs
    {
        public PropertyInfo Property { get; init; }
        public object Value { get; set; }
    }

    public class ConfigEntityPropertyEventArgs : EventArgs
    {
        public PropertyInfo Property { get; init; }
        public DataAnnotations.ColumnAttribute ModifyResult { get; init; }
    }
}

namespace FreeSql.DataAnnotations
{
    /// <summary>
    /// 列名（默认为属性名）与存储类型（默认为属性类型，枚举按名称存储）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public string Name { get; set; }
        public Type MapType { get; set; }
    }
}

namespace FreeSql.Internal.Model
{
    public class ColumnInfo
    {
        public PropertyInfo Property { get; init; }
        public string Name { get; init; }
        public Type MapType { get; init; }
    }
}
