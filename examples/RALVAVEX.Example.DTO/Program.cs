// 示例：后端如何接起本库——注册数据库上下文、EngineContext、DTO 发现、动态查询到分页
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RALVAVEX.Core.Infrastructure;
using RALVAVEX.DbConnectionString;
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.DTO.Models.DynamicTables.Attributes;
using RALVAVEX.FreesqlContext;
using RALVAVEX.FreesqlContext.DynamicTables;
using RALVAVEX.FreesqlContext.Extensions;

// The same string feeds the in-memory configuration under ConnectionStrings:Main and the raw
// Npgsql connection that rebuilds the tables. Main is the name GetRALVAVEXConnectionString reads
// for DBType.Main.
var connectionString = Environment.GetEnvironmentVariable("RALVAVEX_PG")
    ?? "Host=localhost;Username=postgres;Password=postgres;Database=postgres";
var configuration = new ConfigurationBuilder()
    .AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:Main"] = connectionString }).Build();

var provider = new ServiceCollection().AddLogging().AddLocalization().AddHttpContextAccessor()
    .AddFreeSqlDBContext(new ShopContext(), configuration, DBType.Main)
    .BuildServiceProvider();
// Assigned right after the provider is built and before the first query. Until then
// EngineContext.Current is null, and any Resolve through it throws NullReferenceException.
EngineContext.Current = new EngineContext(provider);
var fsql = provider.GetRequiredService<IFreeSql<ShopContext>>();

using (var connection = new NpgsqlConnection(connectionString))
{
    connection.Open();
    // Drops and recreates both tables on every run so the fixed ids inserted below never collide.
    // Category rows are written here in SQL, while Product rows go through FreeSql.
    new NpgsqlCommand(@"DROP TABLE IF EXISTS ""Product"", ""Category"";
CREATE TABLE ""Category"" (""Id"" bigint, ""Name"" text);
CREATE TABLE ""Product"" (""Id"" bigint, ""TenantId"" bigint, ""Name"" text, ""Price"" numeric, ""CategoryId"" bigint);
INSERT INTO ""Category"" VALUES (1, 'Tools'), (2, 'Garden');", connection).ExecuteNonQuery();
}

var id = 0;
foreach (var (tenant, name, price, category) in new[] { (1L, "Hammer", 12m, 1L), (1L, "Saw", 25m, 1L), (1L, "Rake", 18m, 2L),
             (1L, "Glove", 4m, 2L), (2L, "Drill", 90m, 1L), (2L, "Hose", 30m, 2L) })
{
    // The tenant is switched before each insert. Product's initializer leaves TenantId unset
    // because, per ITenantEntity, inserts take it from TenantManager.Current. That gives tenant 1
    // four products and tenant 2 two.
    TenantManager.Current = tenant;
    await fsql.Insert(new Product { Id = ++id, Name = name, Price = price, CategoryId = category }).ExecuteAffrowsAsync();
}

// The queries below run as tenant 1, so only Hammer 12, Saw 25, Rake 18 and Glove 4 are
// candidates.
TenantManager.Current = 1;
var tableConfig = DynamicTableCache.GetTableConfigByDynamicCode("product");
Console.WriteLine($"表配置 product: 过滤 {string.Join(", ", tableConfig.SysFilterFields)}; 排序 {string.Join(", ", tableConfig.SysSortFields)}");
// SupportedOperators can be null, so the operator list falls back to an empty collection.
foreach (var field in tableConfig.FieldDict.Values)
    Console.WriteLine($"  {field.DtoPropertyName}（{field.FieldDisplayName}）-> {field.TableType.Name}.{field.DatabaseFieldName} {field.FilterType} [{string.Join(" ", field.SupportedOperators?.Select(o => o.DictLabel) ?? [])}]");

var request = new DynamicQueryRequest { DynamicCode = "product", PageIndex = 1, PageSize = 2 };
request.Filters.Add(new FieldFilter { FieldName = "Price", Operator = FilterOperator.GreaterThan, Value = 10 });
request.DynamicSorts.Add(new SortCondition { FieldName = "Price", Direction = SortDirection.Desc });
// The raw Where joins the two tables through aliases a and b, which match the lambda parameter
// names. Traced: Price > 10 leaves Hammer 12, Saw 25 and Rake 18. Sorted descending, page 1 of
// size 2 holds Saw and Rake, with TotalCount 3 and TotalPages 2.
var page = await fsql.Select<Product, Category>().Where("a.\"CategoryId\" = b.\"Id\"")
    .ApplyDynamicQuery(request)
    .ToListPagedAsync((a, b) => new ProductDto { Name = a.Name, Price = a.Price, CategoryName = b.Name }, request);

// Saw in Tools priced 25 becomes the label "Saw (Tools) 25".
var mapper = new MapperConfiguration(c => c.CreateMap<ProductDto, ProductView>()
    .ForMember(v => v.Label, o => o.MapFrom(d => $"{d.Name} ({d.CategoryName}) {d.Price}"))).CreateMapper();
var views = page.ToPageList<ProductDto, ProductView>(mapper);
Console.WriteLine($"租户 1，价格 > 10，按价格降序：第 {views.PageIndex}/{views.TotalPages} 页，共 {views.TotalCount} 条");
foreach (var view in views.Items)
    Console.WriteLine($"  {view.Label}");

public class ShopContext : FreeDBContext
{
    public ShopContext() : base(new FreeDbContextOption(DataProvider.PostgreSQL, null))
    {
    }
}

public class Category
{
    public long Id { get; set; }
    public string Name { get; set; }
}

public class Product : ITenantEntity
{
    public long Id { get; set; }
    public long TenantId { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public long CategoryId { get; set; }
}

[DynamicTable("product")]
public class ProductDto : BaseDynamicDto
{
    [FieldMap(typeof(Product), "名称"), Filter, Sortable, Display]
    public string Name { get; set; }

    [FieldMap(typeof(Product), "价格"), Filter, Sortable, Display]
    public decimal Price { get; set; }

    /// <summary>
    /// FieldName = "Name" points CategoryName at Category.Name. Name and Price leave it unset, so
    /// their DTO property names are used.
    /// </summary>
    [FieldMap(typeof(Category), "分类", FieldName = "Name"), Filter, Display]
    public string CategoryName { get; set; }
}

public class ProductView
{
    public string Label { get; set; }
}
