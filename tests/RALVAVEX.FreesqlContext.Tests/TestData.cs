/*
 * Supplies the shared fixtures for the FreeSql tests: entities matching the tables, attributed
 * DTOs from which dynamic table configs are built, a paging response type, and the Db class that
 * seeds PostgreSQL and builds the FreeSql instance. Db's static constructor runs on first use. It
 * recreates and fills the tables, builds a service provider with the test localizer and publishes
 * it through EngineContext, and only then creates Fsql. Test classes read Db.Fsql in their static
 * constructors to trigger this. Parallel runs are disabled for the assembly because tests share
 * this database and change thread cultures.
 */
using FreeSql.DataAnnotations;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Npgsql;
using RALVAVEX.Core.Infrastructure;
using RALVAVEX.DbConnectionString;
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.DTO.Models.DynamicTables.Attributes;
using RALVAVEXLocalization;
using Serilog.Core;
using Serilog.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RALVAVEX.FreesqlContext.Tests
{
    /// <summary>
    /// The language code becomes the EnumCode of fields typed with this enum.
    /// </summary>
    [EnumLanguage("order_status")]
    public enum OrderStatus { Draft, Paid, Shipped }

    public class Customer
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Seeded with tenant 1 for orders 1 to 15 and tenant 2 for orders 16 to 25.
    /// </summary>
    public class SalesOrder : ITenantEntity
    {
        public long Id { get; set; }
        public long TenantId { get; set; }
        public string Code { get; set; }
        public decimal Amount { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsPaid { get; set; }
        public OrderStatus Status { get; set; }
        public long CustomerId { get; set; }
        /// <summary>
        /// The renamed column is what the dynamic config reports as Remark's database field name.
        /// </summary>
        [Column(Name = "remark_text")]
        public string Remark { get; set; }
    }

    public class OrderLine
    {
        public long Id { get; set; }
        public long OrderId { get; set; }
        public string Product { get; set; }
    }

    /// <summary>
    /// Its table is created by the seed script but receives no rows.
    /// </summary>
    public class TenantNote : ITenantEntity
    {
        public long Id { get; set; }
        public long TenantId { get; set; }
        public OrderStatus Status { get; set; }
    }

    /// <summary>
    /// Registered under the code that the config tests look up. Each property's attributes drive
    /// that field's mapping, filter, sort and display settings.
    /// </summary>
    [DynamicTable("order")]
    public class OrderDto : BaseDynamicDto
    {
        [FieldMap(typeof(SalesOrder), "Id"), RelationKey]
        public long Id { get; set; }

        /// <summary>
        /// A default filter in group base, and the second default sort by priority, ascending. It
        /// is shown with width 200 at DisplayOrder 1.
        /// </summary>
        [FieldMap(typeof(SalesOrder), "Code"), Filter(FilterSort = 2, IsDefaultFilter = true, FilterGroup = "base")]
        [Sortable(IsDefaultSort = true, Priority = 2, DefaultValueIsAsc = true), Display(Width = 200, DisplayOrder = 1)]
        public string Code { get; set; }

        [FieldMap(typeof(SalesOrder), "Amount"), Filter(FilterSort = 1), Sortable(IsDefaultSort = true, Priority = 1), Display]
        public decimal Amount { get; set; }

        [FieldMap(typeof(SalesOrder), "CreatedAt"), Filter]
        public DateTime CreatedAt { get; set; }

        [FieldMap(typeof(SalesOrder), "IsPaid"), Filter(IsDefaultFilter = true)]
        public bool IsPaid { get; set; }

        [FieldMap(typeof(SalesOrder), "Status"), Filter(IsMultiple = true)]
        public OrderStatus Status { get; set; }

        [FieldMap(typeof(SalesOrder), "Remark"), Filter(CustomOperators = new[] { FilterOperator.Equal, FilterOperator.Contains })]
        public string Remark { get; set; }

        /// <summary>
        /// FieldName makes the database column Name rather than the property name.
        /// </summary>
        [FieldMap(typeof(Customer), "Customer", FieldName = "Name"), Filter, Sortable]
        public string CustomerName { get; set; }

        /// <summary>
        /// SalesOrder has no Total column. Computed gives the field width 80 and filter type None.
        /// </summary>
        [FieldMap(typeof(SalesOrder), "Total"), Filter, Computed(Width = 80)]
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Shares the order code with OrderDto, so its fields join that config as subquery fields on
    /// OrderLine. Its Code entry is not the one kept in the field dictionary.
    /// </summary>
    [DynamicTable("order")]
    public class OrderLineDto : BaseSubQueryDto
    {
        [FieldMap(typeof(OrderLine), "Product", IsSubTable = true), Filter]
        public string Product { get; set; }

        [FieldMap(typeof(OrderLine), "Code", FieldName = "Product", IsSubTable = true), Filter]
        public string Code { get; set; }
    }

    /// <summary>
    /// Declares two relation keys on one DTO.
    /// </summary>
    [DynamicTable("two-keys")]
    public class TwoKeysDto : BaseDynamicDto
    {
        [FieldMap(typeof(SalesOrder), "Id"), RelationKey]
        public long Id { get; set; }

        [FieldMap(typeof(SalesOrder), "CustomerId"), RelationKey]
        public long CustomerId { get; set; }
    }

    /// <summary>
    /// Declares no relation key at all.
    /// </summary>
    [DynamicTable("no-key")]
    public class NoKeyDto : BaseDynamicDto
    {
        [FieldMap(typeof(SalesOrder), "Code"), Filter]
        public string Code { get; set; }
    }

    /// <summary>
    /// Target of the paged queries. Sort field names are matched against these property names
    /// regardless of case.
    /// </summary>
    public class OrderResponse
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public decimal Amount { get; set; }
        public string CustomerName { get; set; }
    }

    /// <summary>
    /// Context type that keys the IFreeSql&lt;AppDbContext&gt; registration.
    /// </summary>
    public class AppDbContext : FreeDBContext
    {
        public AppDbContext(FreeDbContextOption option) : base(option)
        {
        }
    }

    /// <summary>
    /// 测试库：RALVAVEX_PG 指向的 PostgreSQL（默认本机），25 张订单，两个租户
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// The RALVAVEX_PG environment variable overrides the local default connection string.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("RALVAVEX_PG")
            ?? "Host=localhost;Username=postgres;Password=postgres;Database=postgres";

        public static readonly IServiceProvider Services;

        public static readonly IFreeSql<AppDbContext> Fsql;

        static Db()
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                // Drops and recreates the four tables on every run, then inserts 3 customers, 25
                // orders and 4 order lines. Order i gets Amount i * 10, code SO plus i padded to
                // three digits, IsPaid for even i, Status text chosen by i % 3, CustomerId i % 3 +
                // 1, and a remark only when i is a multiple of 5. Order 7 gets two lines.
                using var command = new NpgsqlCommand(@"
DROP TABLE IF EXISTS ""SalesOrder"", ""Customer"", ""OrderLine"", ""TenantNote"";
CREATE TABLE ""Customer"" (""Id"" bigint, ""Name"" text);
CREATE TABLE ""SalesOrder"" (""Id"" bigint, ""TenantId"" bigint, ""Code"" text, ""Amount"" numeric, ""CreatedAt"" timestamp,
  ""IsPaid"" boolean, ""Status"" text, ""CustomerId"" bigint, ""remark_text"" text);
CREATE TABLE ""OrderLine"" (""Id"" bigint, ""OrderId"" bigint, ""Product"" text);
CREATE TABLE ""TenantNote"" (""Id"" bigint, ""TenantId"" bigint, ""Status"" text);
INSERT INTO ""Customer"" VALUES (1, 'Alpha'), (2, 'Beta'), (3, 'Gamma');
INSERT INTO ""SalesOrder"" SELECT i, CASE WHEN i <= 15 THEN 1 ELSE 2 END, 'SO' || lpad(i::text, 3, '0'), i * 10,
  timestamp '2026-01-01' + (i - 1) * interval '1 day', i % 2 = 0, (ARRAY['Draft', 'Paid', 'Shipped'])[i % 3 + 1], i % 3 + 1,
  CASE WHEN i % 5 = 0 THEN 'Urgent call' END FROM generate_series(1, 25) i;
INSERT INTO ""OrderLine"" VALUES (1, 3, 'Widget'), (2, 7, 'Gadget'), (3, 7, 'Widget'), (4, 12, 'Bolt');", connection);
                command.ExecuteNonQuery();
            }

            // TestLocalizer is registered as the localizer for CustomStringLocalizer, so display
            // names resolve through it.
            var services = new ServiceCollection().AddLocalization().AddHttpContextAccessor()
                .AddSingleton<IStringLocalizer<CustomStringLocalizer>, TestLocalizer>();
            Services = services.BuildServiceProvider();
            // Set before Fsql is built, so code that resolves services through EngineContext finds
            // this provider.
            EngineContext.Current = new EngineContext(Services);
            Fsql = Build(new FreeDbContextOption(DataProvider.PostgreSQL, ConnectionString));
        }

        /// <summary>
        /// Each call builds its own container and returns a separate IFreeSql. The configuration,
        /// database type and read-only flag are passed straight to AddFreeSqlDBContext.
        /// </summary>
        public static IFreeSql<AppDbContext> Build(FreeDbContextOption option, IConfigurationRoot configuration = null, DBType? dbType = null, bool readOnly = false)
        {
            return new ServiceCollection().AddFreeSqlDBContext(new AppDbContext(option), configuration, dbType, readOnly)
                .BuildServiceProvider().GetRequiredService<IFreeSql<AppDbContext>>();
        }

        /// <summary>
        /// Turns key/value pairs into an in-memory configuration for Build.
        /// </summary>
        public static IConfigurationRoot Config(params (string Key, string Value)[] settings)
        {
            return new ConfigurationBuilder()
                .AddInMemoryCollection(settings.Select(s => new KeyValuePair<string, string>(s.Key, s.Value))).Build();
        }
    }

    /// <summary>
    /// 只含 OrderDto.Code 一条译文的本地化器
    /// </summary>
    public class TestLocalizer : IStringLocalizer<CustomStringLocalizer>
    {
        /// <summary>
        /// Only OrderDto.Code resolves. Any other name is returned as its own value and flagged as
        /// not found.
        /// </summary>
        public LocalizedString this[string name] =>
            name == "OrderDto.Code" ? new LocalizedString(name, "订单号") : new LocalizedString(name, name, true);

        /// <summary>
        /// Format arguments are ignored, and the plain lookup is used.
        /// </summary>
        public LocalizedString this[string name, params object[] arguments] => this[name];

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => Array.Empty<LocalizedString>();
    }

    public class ListSink : ILogEventSink
    {
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// RenderMessage fills the template with the event's property values before it is stored.
        /// </summary>
        public void Emit(LogEvent logEvent) => Messages.Add(logEvent.RenderMessage());
    }
}
