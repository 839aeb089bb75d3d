/*
 * Builds a FreeSql instance for a FreeDBContext subclass and registers it as a singleton
 * IFreeSql<TContext>, using reflection because the context type is only known at run time.
 * Connection details come from the context's options, optionally overridden from configuration.
 * AOP handlers are then attached for master forcing, slow-query and trace logging, tenant
 * filtering and stamping, and Sqlite enum mapping. IsFromSlave and IsCurrentActionReadOnly decide
 * per command whether the master prefix is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FreeSql;
using FreeSql.Aop;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RALVAVEX.Core.Infrastructure;
using RALVAVEX.DbConnectionString;
using RALVAVEX.Utility.Helpers;
using Serilog;

namespace RALVAVEX.FreesqlContext
{
    public static class FreesqlDBContextBuilderExtensions
    {
        public static IServiceCollection AddFreeSqlDBContext(this IServiceCollection services, FreeDBContext dbContext)
        {
            // Passes no configuration, so the options' own connection string is used and no
            // configuration-driven feature applies.
            return AddFreeSqlDBContext(services, dbContext, null);
        }

        public static IServiceCollection AddFreeSqlDBContext(this IServiceCollection services,
            FreeDBContext dbContext, IConfigurationRoot configuration = null, DBType? dBType = null, bool readOnly = false)
        {
            FreeDbContextOption options = dbContext.ContextOption;

            if (configuration != null && dBType != null)
            {
                // The connection string is replaced only when both configuration and a database
                // type are given; readOnly picks which variant is read.
                options.ConnectionString = configuration.GetRALVAVEXConnectionString(dBType.Value, readOnly);
            }

            // The provider is mapped by enum name, so each DataProvider member used needs a
            // DataType member of the same name or Enum.Parse throws.
            var freeSqlBuilder = new FreeSqlBuilder()
        .UseConnectionString(Enum.Parse<DataType>(options.DataProvider.ToString()), options.ConnectionString);

            if (configuration != null && configuration.GetValue<bool>("UseAdoConnectionPool"))
                freeSqlBuilder.UseAdoConnectionPool(true);

            var configIFreeSql = typeof(IFreeSql<>).MakeGenericType(dbContext.GetType());

            // Picks the generic Build<T> overload; First throws if there is none.
            var buildMethod = typeof(FreeSqlBuilder).GetMethods()
                .Where(c => c.Name.Equals("Build") && c.ContainsGenericParameters).First();

            var freeSql = buildMethod.MakeGenericMethod(dbContext.GetType()).Invoke(freeSqlBuilder, null);

            // Invokes AddSingleton<TService>(services, instance) with TService set to
            // IFreeSql<context type>, so each context type resolves its own instance.
            typeof(ServiceCollectionServiceExtensions).GetMethods().Where(c => c.Name.Equals("AddSingleton") && c.GetParameters().Length == 2 && c.GetParameters()[1].Name == "implementationInstance" && c.ContainsGenericParameters).First()
                .MakeGenericMethod(configIFreeSql).Invoke(services, new object[] { services, freeSql });

            var ifreesql = freeSql as IFreeSql;

            if (configuration != null && configuration.GetValue<bool>("USE_FORCE_MASTER"))
            {
                // SQL fragments that may still go to the replica while master forcing is on.
                var onlySlaveSql = configuration.GetValue<string>("USE_FORCE_SLAVE:SQL","").ToList<string>();
                ifreesql.Aop.CommandBefore += (a, e) =>
                {
                    var val = e.Command.CommandText;

                    if (!IsFromSlave(val, onlySlaveSql))
                        e.Command.CommandText = $"/*FORCE_MASTER*/ {val}";

                };
            }

            ifreesql.Aop.CurdAfter += (s, e) =>
            {
                // Attached for every CRUD whether or not tracking is on; with
                // SqlTimeoutMilliseconds 500, a 750 ms query logs a warning and a 400 ms one does
                // not.
                if (e.ElapsedMilliseconds > options.SqlTimeoutMilliseconds)
                    Log.ForContext<FreeDBContext>().ForContext("sql", e.Sql)
                        .ForContext("milliseconds", e.ElapsedMilliseconds)
                        .ForContext("dbtype", e.CurdType)
                        .Warning($"Sql超时追踪:{e.ElapsedMilliseconds} ms ,执行时间过长,请分析并追踪 Sql:{e.Sql} ");
            };

            // Per-command information logs and trace logs are attached only when tracking is
            // enabled.
            if (options.IsOpenSqlTrack)
            {
                ifreesql.Aop.CurdBefore += (s, e) =>
                {
                    Log.ForContext<FreeDBContext>().ForContext("sql", e.Sql)
                     .ForContext("dbtype", e.CurdType)
                     .Information("Sql命令追踪:正在执行数据库操作,请分析并追踪 Sql:" + e.Sql + " ");
                };

                ifreesql.Aop.TraceBefore += (_, e) =>
                {
                    Log.ForContext<FreeDBContext>().Warning($"TraceBefore命令追踪:{e.Identifier}  -- {e.Operation} ");
                };

                ifreesql.Aop.TraceAfter += (_, e) =>
                {
                    var log = Log.ForContext<FreeDBContext>().ForContext("milliseconds", e.ElapsedMilliseconds, true);

                    log.Warning($"TraceAfter命令追踪:{e.Identifier}  -- {e.Operation}  {e.Remark} {e.Exception?.Message} {e.ElapsedMilliseconds}ms ");
                };
            }

            // The filter applies only while TenantManager.Current is positive; at 0 or below,
            // ITenantEntity queries are not restricted by tenant.
            ifreesql.GlobalFilter.ApplyIf<ITenantEntity>("TenantFilter", () => (TenantManager.Current > 0), a => a.TenantId == TenantManager.Current);

            ifreesql.Aop.AuditValue += (_, e) =>
            {
                // Writes the current tenant into a long property named exactly TenantId, matching
                // the filter above; other types or names are untouched.
                if (TenantManager.Current > 0 && e.Property.PropertyType == typeof(long) && e.Property.Name == "TenantId")
                    e.Value = TenantManager.Current;
            };

            // For Sqlite, enum properties are mapped to int columns.
            if (options.DataProvider == DataProvider.Sqlite)
            {
                ifreesql.Aop.ConfigEntityProperty += (s, e) =>
                {
                    if (e.Property.PropertyType.IsEnum)
                    {
                        e.ModifyResult.MapType = typeof(int);
                    }
                };
            }

            return services;
        }

        /// <summary>
        /// 判断当前Sql脚本是否从从库查询
        /// </summary>
        /// <param name="cmdText">查询Sql内容</param>
        /// <param name="onlySlaveSql">包含此Sql的脚本强制切换从库</param>
        /// <returns></returns>
        static bool IsFromSlave(string cmdText, List<string> onlySlaveSql)
        {
            //如果是查询且包含只读标记，则从从库读取数据
            if (IsCurrentActionReadOnly())
            {
                // The read-only request flag outranks every later rule.
                return true;
            }

            //使用WITH 查询也从从库读取
            if (cmdText.StartsWith("WITH ", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            //如果从主库查询记录，强制切换从主库读取数据
            if (cmdText.EndsWith("limit 1", StringComparison.CurrentCultureIgnoreCase))
            {
                // Checked before the configured fragments, so "SELECT ... limit 1" stays on the
                // master even if it contains a replica fragment; text after "limit 1", such as a
                // semicolon, defeats the match.
                return false;
            }

            //如果当前Sql包含强制从库标记，则切换从库
            if (onlySlaveSql.Count > 0 && onlySlaveSql.Any(a => cmdText.Contains(a, StringComparison.CurrentCultureIgnoreCase)))
            {
                return true;
            }

            // Everything else, including every command when the fragment list is empty, stays on
            // the master.
            return false;
        }

        /// <summary>
        /// 获取当前Action是否只读
        /// </summary>
        /// <returns></returns>
        public static bool IsCurrentActionReadOnly()
        {
            if (RALVAVEX.Core.Infrastructure.EngineContext.Current
                    ?.Resolve<IHttpContextAccessor>()
                    ?.HttpContext is not HttpContext context)
            {
                // No engine context, accessor or current request, as in background work, counts as
                // not read-only.
                return false;
            }

            // Only the presence of the IsReadOnlyDB key matters, not its value.
            return context.Items.ContainsKey("IsReadOnlyDB");
        }
    }
}
