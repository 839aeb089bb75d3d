/*
 * Integration tests that build IFreeSql instances from FreeDbContextOption against PostgreSQL, and
 * once against a temporary SQLite file, then check what actually reaches the database. They cover
 * which configured connection string is chosen, how the tenant filter narrows reads and stamps
 * writes, what the SQL logging writes, which statements get the force-master comment, and how
 * enums are stored. Several tests change process-wide state: TenantManager.Current, Log.Logger and
 * the accessor's HttpContext. The tenant and the HttpContext are put back in finally blocks, so
 * later tests start with tenant 0 and no request.
 */
using FreeSql.Aop;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RALVAVEX.DbConnectionString;
using Serilog;
using Xunit;

namespace RALVAVEX.FreesqlContext.Tests
{
    public class DbContextTests
    {
        /// <summary>
        /// Builds a PostgreSQL option. A null argument falls back to Db.ConnectionString, so Pg()
        /// and Pg(null) are the same.
        /// </summary>
        private static FreeDbContextOption Pg(string connectionString = null) =>
            new FreeDbContextOption(DataProvider.PostgreSQL, connectionString ?? Db.ConnectionString);

        [Fact]
        public async Task Registration_ResolvesIFreeSqlOnTheConfiguredConnectionString()
        {
            var readOnly = Db.ConnectionString + ";Application Name=readonly";
            var config = Db.Config(("ConnectionStrings:Main", Db.ConnectionString), ("ConnectionStrings:MainReadOnly", readOnly));

            // The option starts with a dummy "Host=unused" string. The assertion on the next lines
            // therefore proves that building with config and DBType.Main overwrote
            // option.ConnectionString with the configured Main string.
            var option = Pg("Host=unused");
            var fsql = Db.Build(option, config, DBType.Main);
            Assert.Equal(Db.ConnectionString, option.ConnectionString);
            Assert.Equal(3, (await fsql.Select<Customer>().ToListAsync<Customer>()).Count);

            option = Pg("Host=unused");
            // With readOnly: true the name looked up becomes "MainReadOnly", following the
            // {DBType}ReadOnly rule in GetRALVAVEXConnectionString.
            Db.Build(option, config, DBType.Main, readOnly: true).Select<Customer>().Count(out var count);
            Assert.Equal((readOnly, 3L), (option.ConnectionString, count));

            // Without config the option keeps the connection string it was given. The explicit
            // ORDER BY lets the test name a definite first row.
            Assert.Equal("Gamma", (await Db.Build(Pg()).Select<Customer>().OrderBy("a.\"Id\" DESC").ToListAsync<Customer>())[0].Name);
        }

        [Fact]
        public async Task TenantFilter_NarrowsSelectsAndStampsInserts()
        {
            try
            {
                // TenantManager.Current is static and shared by every test. The finally block
                // resets it to 0 even when an assertion fails.
                TenantManager.Current = 1;
                Assert.All(await Db.Fsql.Select<SalesOrder>().ToListAsync<SalesOrder>(), o => Assert.Equal(1, o.TenantId));
                Db.Fsql.Select<SalesOrder, Customer>().Where("a.\"CustomerId\" = b.\"Id\"").Count(out var count);
                Assert.Equal(15, count);

                await Db.Fsql.Insert(new TenantNote { Id = 1, TenantId = 0, Status = OrderStatus.Paid }).ExecuteAffrowsAsync();
                TenantManager.Current = 2;
                await Db.Fsql.Insert(new TenantNote { Id = 2, TenantId = 0 }).ExecuteAffrowsAsync();
                // With tenant 2 current, only note 2 is visible, even though both notes exist.
                Assert.Equal(new long[] { 2 }, (await Db.Fsql.Select<TenantNote>().ToListAsync<TenantNote>()).Select(n => n.Id));

                // Tenant 0 switches the filter off: both notes come back, note 2 with its unset
                // Status as Draft, and all 25 orders are counted.
                TenantManager.Current = 0;
                var notes = await Db.Fsql.Select<TenantNote>().Where("a.\"Id\" IN (1, 2)").OrderBy("a.\"Id\"").ToListAsync<TenantNote>();
                Assert.Equal(new[] { (1L, OrderStatus.Paid), (2L, OrderStatus.Draft) }, notes.Select(n => (n.TenantId, n.Status)));
                Db.Fsql.Select<SalesOrder>().Count(out count);
                Assert.Equal(25, count);
            }
            finally
            {
                TenantManager.Current = 0;
            }
        }

        [Fact]
        public void SqlLogging_WarnsOnSlowStatementsAndTracesWhenOpen()
        {
            var sink = new ListSink();
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();
            // pg_sleep(0.02) makes the statement take at least 20 ms without changing which rows
            // match.
            const string slow = "(SELECT 1 FROM pg_sleep(0.02)) = 1";

            var option = Pg();
            // A threshold of 0 makes any statement count as slow. The test expects exactly one
            // "Sql超时追踪:" warning and no command trace while tracing is off.
            option.SqlTimeoutMilliseconds = 0;
            Db.Build(option).Select<Customer>().Where(slow).Count(out _);
            Assert.Single(sink.Messages, m => m.StartsWith("Sql超时追踪:") && m.Contains("pg_sleep"));
            Assert.DoesNotContain(sink.Messages, m => m.StartsWith("Sql命令追踪"));

            sink.Messages.Clear();
            // The third argument turns tracing on. The exact three-item list shows the order
            // (command, TraceBefore, TraceAfter) and shows that the default threshold is not
            // reached by the 20 ms sleep. The m[..m.IndexOf(':')] slice needs a colon in every
            // logged message, or it throws.
            option = new FreeDbContextOption(DataProvider.PostgreSQL, Db.ConnectionString, true);
            Db.Build(option).Select<Customer>().Where(slow).Count(out _);
            Assert.Equal(new[] { "Sql命令追踪", "TraceBefore命令追踪", "TraceAfter命令追踪" }, sink.Messages.Select(m => m[..m.IndexOf(':')]));
        }

        [Fact]
        public async Task MasterSlaveRouting_PrefixesForceMasterUnlessTheStatementGoesToTheSlave()
        {
            // Only SELECTs that mention an entry of the comma-separated USE_FORCE_SLAVE:SQL list
            // stay unprefixed. The Customer count is prefixed, the OrderLine count is not, and the
            // paged OrderLine query is prefixed again because it carries LIMIT.
            var fsql = Db.Build(Pg(), Db.Config(("USE_FORCE_MASTER", "true"), ("USE_FORCE_SLAVE:SQL", "report_, \"OrderLine\"")));
            var commands = new List<string>();
            fsql.Aop.CommandBefore += (_, e) => commands.Add(e.Command.CommandText);

            fsql.Select<Customer>().Count(out _);
            fsql.Select<OrderLine>().Count(out _);
            await fsql.Select<OrderLine>().Page(1, 1).ToListAsync<OrderLine>();
            Assert.Equal(new[] { true, false, true }, commands.Select(c => c.StartsWith("/*FORCE_MASTER*/ SELECT")));

            // Calls the CommandBefore delegate directly on a fresh NpgsqlCommand, so the routing
            // rule can be checked on arbitrary SQL without running it.
            string Route(IFreeSql freeSql, string sql)
            {
                var e = new CommandBeforeEventArgs { Command = new NpgsqlCommand(sql) };
                freeSql.Aop.CommandBefore(null, e);
                return e.Command.CommandText;
            }

            // A WITH query is left unchanged, and a slave-listed table loses the slave routing
            // once "limit" appears, in lower case here and in upper case in the paged query above.
            Assert.Equal("WITH x AS (SELECT 1) SELECT * FROM x", Route(fsql, "WITH x AS (SELECT 1) SELECT * FROM x"));
            Assert.Equal("SELECT * FROM report_day", Route(fsql, "SELECT * FROM report_day"));
            Assert.Equal("/*FORCE_MASTER*/ SELECT * FROM report_day limit 1", Route(fsql, "SELECT * FROM report_day limit 1"));
            // With no slave list configured, a plain SELECT always gets the prefix.
            var noSlaveList = Db.Build(Pg(), Db.Config(("USE_FORCE_MASTER", "true")));
            Assert.Equal("/*FORCE_MASTER*/ SELECT 1", Route(noSlaveList, "SELECT 1"));

            // While HttpContext is null, IsCurrentActionReadOnly cannot see a request. Setting
            // Items["IsReadOnlyDB"] makes the current action read-only, and then even a LIMIT
            // query goes out without the prefix.
            var accessor = Db.Services.GetRequiredService<IHttpContextAccessor>();
            accessor.HttpContext = new DefaultHttpContext();
            try
            {
                Assert.Equal("/*FORCE_MASTER*/ SELECT 1", Route(fsql, "SELECT 1"));
                accessor.HttpContext.Items["IsReadOnlyDB"] = true;
                Assert.True(FreesqlDBContextBuilderExtensions.IsCurrentActionReadOnly());
                Assert.Equal("SELECT * FROM t limit 1", Route(fsql, "SELECT * FROM t limit 1"));
            }
            finally
            {
                // The accessor is a shared service, so the context is cleared for the tests that
                // follow.
                accessor.HttpContext = null;
            }
        }

        [Fact]
        public async Task Sqlite_StoresEnumsAsIntegers()
        {
            // A fresh file per run keeps earlier rows out. The table is created by hand with an
            // untyped "Status" column, so SQLite's typeof() reports the storage class of the value
            // actually written.
            var path = Path.Combine(Path.GetTempPath(), $"ralvavex-{Guid.NewGuid():N}.db");
            using var connection = new SqliteConnection($"Data Source={path};Pooling=false");
            connection.Open();
            using (var create = new SqliteCommand("CREATE TABLE \"TenantNote\" (\"Id\" INTEGER, \"TenantId\" INTEGER, \"Status\")", connection))
                create.ExecuteNonQuery();

            var fsql = Db.Build(new FreeDbContextOption(DataProvider.Sqlite, $"Data Source={path};Pooling=false"));
            await fsql.Insert(new TenantNote { Id = 1, Status = OrderStatus.Shipped }).ExecuteAffrowsAsync();

            using var read = new SqliteCommand("SELECT typeof(\"Status\") || ':' || \"Status\" FROM \"TenantNote\"", connection);
            // "integer:2" shows that Shipped was written as its number 2, not its name.
            Assert.Equal("integer:2", read.ExecuteScalar());
            // The stored integer maps back to OrderStatus.Shipped on read.
            Assert.Equal(OrderStatus.Shipped, (await fsql.Select<TenantNote>().ToListAsync<TenantNote>()).Single().Status);
        }
    }
}
