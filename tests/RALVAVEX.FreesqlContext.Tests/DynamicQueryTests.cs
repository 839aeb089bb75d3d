/*
 * Tests for the dynamic query extensions, run against a two-table select of orders (alias a)
 * joined to customers (alias b). ApplyDynamicQuery turns a request's FieldFilter list into WHERE
 * conditions and its sort conditions into request.Sorts. ApplyDynamicSubQuery filters a sub-table
 * whose ids then restrict the main query through a SubQueryResponse. Further tests check the exact
 * SQL text BuildCompleteSqlCondition writes for each filter type, and how MapFiltersToProperties
 * converts filter values onto typed request properties. Two tests switch CurrentCulture to
 * cultures that write decimals with a comma, to show that formatting and parsing do not depend on
 * the culture.
 */
using FreeSql;
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.FreesqlContext.DynamicTables;
using Xunit;
using static RALVAVEX.DTO.Models.DynamicTables.FilterOperator;

namespace RALVAVEX.FreesqlContext.Tests
{
    public class DynamicQueryTests
    {
        /// <summary>
        /// Reads Db.Fsql once, before any test in the class runs.
        /// </summary>
        static DynamicQueryTests() => _ = Db.Fsql;

        /// <summary>
        /// Table order fixes the aliases: SalesOrder is a and Customer is b, so the join condition
        /// and the filters refer to the customer name through b.
        /// </summary>
        private static ISelect<SalesOrder, Customer> Orders() =>
            Db.Fsql.Select<SalesOrder, Customer>().Where("a.\"CustomerId\" = b.\"Id\"");

        /// <summary>
        /// Sorting by a.Id lets each result be compared as an ascending sequence of order ids.
        /// </summary>
        private static async Task<long[]> Ids(ISelect<SalesOrder, Customer> select) =>
            (await select.OrderBy("a.\"Id\"").ToListAsync((a, b) => a.Id)).ToArray();

        private static DynamicQueryRequest Request(string code, params FieldFilter[] filters)
        {
            var request = new DynamicQueryRequest { DynamicCode = code };
            request.Filters.AddRange(filters);
            return request;
        }

        private static FieldFilter F(string field, FilterOperator op, object value, object secondValue = null) =>
            new FieldFilter { FieldName = field, Operator = op, Value = value, SecondValue = secondValue };

        [Fact]
        public async Task ApplyDynamicQuery_NarrowsRowsByEachFilterAndCollectsSorts()
        {
            var cases = new (FieldFilter Filter, Func<long, bool> Expected)[]
            {
                (F("Code", Contains, "so01"), i => i >= 10 && i <= 19),
                (F("Amount", FilterOperator.Range, "20", "40"), i => i >= 2 && i <= 4),
                (F("CreatedAt", FilterOperator.Range, "2026-01-24", "2026-01-25"), i => i >= 24),
                (F("IsPaid", Equal, true), i => i % 2 == 0),
                (F("Status", Contains, new List<string> { "Paid", "Shipped" }), i => i % 3 != 0),
                (F("CustomerName", Contains, "BET"), i => i % 3 == 1),
                (F("Remark", Contains, "URGENT"), i => i % 5 == 0),
                (F("IsPaid", GreaterThan, true), i => true),
                (F("Unmapped", Equal, "x"), i => true)
            };
            // Each filter is applied alone to a fresh select. The field name is the assertion
            // message, so a failure names the case.
            foreach (var (filter, expected) in cases)
            {
                var ids = await Ids(Orders().ApplyDynamicQuery(Request("order", filter)));
                Assert.True(Enumerable.Range(1, 25).Select(i => (long)i).Where(expected).SequenceEqual(ids), filter.FieldName);
            }

            var request = Request("order");
            request.DynamicSorts.AddRange(new[]
            {
                new SortCondition { FieldName = "Code", Direction = SortDirection.Ascending, Priority = 2 },
                new SortCondition { FieldName = "CreatedAt", Direction = SortDirection.Asc, Priority = 0 },
                new SortCondition { FieldName = "Amount", Direction = SortDirection.Desc, Priority = 1 }
            });
            Orders().ApplyDynamicQuery(request);
            Assert.Equal(new[] { ("Amount", "desc"), ("Code", "asc") }, request.Sorts.Select(s => (s.Field, s.Order)));
        }

        [Fact]
        public async Task ApplyDynamicSubQuery_AppliesOnlySubTableFiltersAndFeedsTheMainQuery()
        {
            // Product belongs to the sub-table and Code to the main table. ApplyDynamicSubQuery
            // applies only Product to the OrderLine select, and that yields order ids 3 and 7.
            var request = Request("order", F("Product", Equal, "Widget"), F("Code", Contains, "SO"));
            var orderIds = await Db.Fsql.Select<OrderLine>().ApplyDynamicSubQuery(request).ToListAsync(l => l.OrderId);
            Assert.Equal(new long[] { 3, 7 }, orderIds);

            // Passing those ids as BusinessIds narrows the main query to them. HasSubFilter with
            // no ids yields no rows, while a default response leaves all 25 orders.
            Assert.Equal(new long[] { 3, 7 }, await Ids(Orders().ApplyDynamicQuery(request, new SubQueryResponse { HasSubFilter = true, BusinessIds = orderIds })));
            Assert.Empty(await Ids(Orders().ApplyDynamicQuery(Request("order"), new SubQueryResponse { HasSubFilter = true })));
            Assert.Equal(25, (await Ids(Orders().ApplyDynamicQuery(Request("order"), new SubQueryResponse()))).Length);

            var mainOnly = Request("order", F("Code", Contains, "SO"));
            // When the request has no sub-table filter, or when the select is over Customer,
            // ApplyDynamicSubQuery returns null instead of a select.
            Assert.Empty(mainOnly.GetSubQueryFilters());
            Assert.Null(Db.Fsql.Select<OrderLine>().ApplyDynamicSubQuery(mainOnly));
            Assert.Null(Db.Fsql.Select<Customer>().ApplyDynamicSubQuery(Request("order", F("Product", Equal, "Widget"))));

            // These two configurations make ApplyDynamicQuery throw a plain Exception. "no-key"
            // throws only when HasSubFilter is true.
            Assert.Contains("多个特性", Assert.Throws<Exception>(() => Orders().ApplyDynamicQuery(Request("two-keys"))).Message);
            Assert.Contains("关联主键", Assert.Throws<Exception>(() =>
                Orders().ApplyDynamicQuery(Request("no-key"), new SubQueryResponse { HasSubFilter = true })).Message);
        }

        [Fact]
        public async Task TestInitAllQueryFilters_GivesOneRunnableFilterPerSystemField()
        {
            // Afterwards the filter names equal SysFilterFields exactly and in order. The
            // generated filters must still produce SQL that runs, here matching no order.
            var request = Request("order", F("Code", Equal, "SO001"));
            request.TestInitAllQueryFilters();

            Assert.Equal(DynamicTableCache.GetTableConfigByDynamicCode("order").SysFilterFields, request.Filters.Select(f => f.FieldName));
            Assert.Empty(await Ids(Orders().ApplyDynamicQuery(request)));
        }

        [Fact]
        public void BuildCompleteSqlCondition_WritesEachFilterType()
        {
            // Uses alias "b" and column "F", so every expected string starts with b."F".
            string Sql(FilterType type, FilterOperator op, object value, object secondValue = null) =>
                FreesqlQueryExtensions.BuildCompleteSqlCondition("b", "F", type, op, value, secondValue);
            // fi-FI would write 2.5 as "2,5". The expected strings below prove that numbers are
            // formatted invariantly.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fi-FI");

            // The single quote is doubled inside the literal, and Contains wraps the value in % on
            // both sides.
            Assert.Equal("b.\"F\" ilike '%o''k%'", Sql(FilterType.String, Contains, "o'k"));
            Assert.Equal("b.\"F\" ilike 'x%'", Sql(FilterType.Text, StartsWith, "x"));
            Assert.Equal("b.\"F\" not IN ('x','y')", Sql(FilterType.Text, NotEquals, new List<string> { "x", "y" }));
            // An empty list gives "1 = 0", which matches no row rather than dropping the filter.
            Assert.Equal("1 = 0", Sql(FilterType.Text, Equal, new List<object>()));
            Assert.Equal("b.\"F\" IS NULL OR b.\"F\" = ''", Sql(FilterType.Text, IsEmpty, null));
            Assert.Equal("b.\"F\" BETWEEN -1 AND 5", Sql(FilterType.Number, Between, -1, 5));
            // A Range without its second bound gives null, meaning no condition.
            Assert.Null(Sql(FilterType.Number, FilterOperator.Range, 1, null));
            Assert.Equal("b.\"F\" <= 2.5", Sql(FilterType.Number, LessThanOrEqual, 2.5m));
            // A comma-separated string is split and trimmed into an IN list: "1, 2" becomes (1,2).
            Assert.Equal("b.\"F\" IN (1,2)", Sql(FilterType.Enum, Equal, "1, 2"));
            // RelationKey leaves 0 out of the list, so { 0, 5 } becomes IN (5).
            Assert.Equal("b.\"F\" IN (5)", Sql(FilterType.RelationKey, Contains, new List<long> { 0, 5 }));
            // Mixed lists quote only their string items. A DropdownEntity string is split like a
            // list.
            Assert.Equal("b.\"F\" NOT IN (1,'a')", Sql(FilterType.DropdownSelect, NotEqual, new List<object> { 1, "a" }));
            Assert.Equal("b.\"F\" NOT IN (1,2)", Sql(FilterType.DropdownSelect, NotEqual, new List<long> { 1, 2 }));
            Assert.Equal("b.\"F\" NOT IN (1,2)", Sql(FilterType.DropdownEntity, NotEqual, "1, 2"));
            Assert.Equal("b.\"F\" IN (1,2)", Sql(FilterType.DropdownText, Equal, new[] { 1, 2 }));
            // DropdownText with Contains gives = for one value and a quoted IN list for several;
            // with NotEqual it gives null.
            Assert.Equal("b.\"F\" = 'x'", Sql(FilterType.DropdownText, Contains, "x"));
            Assert.Equal("b.\"F\" IN ('1','A')", Sql(FilterType.DropdownText, Contains, "1, A"));
            Assert.Null(Sql(FilterType.DropdownText, NotEqual, "x"));
            // Booleans are written as 't' or 'f'.
            Assert.Equal("b.\"F\" != 't'", Sql(FilterType.Bool, NotEqual, true));
            // Date ends are stretched to 23:59:59. DateTime values are formatted with their time,
            // and Before with an 08:00 time still ends at 23:59:59 of that day.
            Assert.Equal("b.\"F\" BETWEEN '2026-01-01' AND '2026-01-31 23:59:59'",
                Sql(FilterType.DateRange, Contains, new List<object> { "2026-01-01", "2026-01-31" }));
            Assert.Equal("b.\"F\" >='2026-01-01'", Sql(FilterType.Date, Later, "2026-01-01"));
            Assert.Equal("b.\"F\" <='2026-01-31 23:59:59'", Sql(FilterType.Date, DateLessThanOrEqual, "2026-01-31"));
            Assert.Equal("b.\"F\" BETWEEN '2026-01-01 00:00:00' AND '2026-01-31 23:59:59'",
                Sql(FilterType.Date, Contains, new[] { new DateTime(2026, 1, 1), new DateTime(2026, 1, 31) }));
            Assert.Equal("b.\"F\" <='2026-01-31 23:59:59'", Sql(FilterType.Date, Before, new DateTime(2026, 1, 31, 8, 0, 0)));
            // Grid has no SQL form and throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => Sql(FilterType.Grid, Equal, 1));
        }

        /// <summary>
        /// Its properties cover nullable int, decimal, bool and DateTime as well as a non-nullable
        /// enum, string and long, so each conversion path is exercised.
        /// </summary>
        public class OrderQueryRequest : DynamicQueryRequest
        {
            public int? MinAmount { get; set; }
            public decimal? MaxAmount { get; set; }
            public bool? IsPaid { get; set; }
            public DateTime? From { get; set; }
            public OrderStatus Status { get; set; }
            public string Keyword { get; set; }
            public long Total { get; set; }
        }

        [Fact]
        public void MapFiltersToProperties_ConvertsFilterValuesOntoTheRequest()
        {
            // Under de-DE, "99.5" still becomes 99.5m, so parsing is invariant. "minAmount"
            // matches MinAmount regardless of case, "1" becomes true, a Later filter still fills
            // From, and the int 7 becomes a long.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            var request = new OrderQueryRequest();
            request.Filters.AddRange(new[] { F("minAmount", Equal, "100"), F("IsPaid", Equal, "1"), F("From", Later, "2026-01-05"),
                F("Status", Equal, "Shipped"), F("Keyword", Contains, "abc"), F("Total", Equal, 7), F("MaxAmount", LessThan, "99.5") });
            request.MapFiltersToProperties();

            Assert.Equal((100, true, new DateTime(2026, 1, 5), OrderStatus.Shipped, "abc", 7L, 99.5m),
                (request.MinAmount, request.IsPaid, request.From, request.Status, request.Keyword, request.Total, request.MaxAmount));
        }

        [Fact]
        public void MapFiltersToProperties_LeavesPropertiesThatDoNotConvert()
        {
            // Values that cannot be converted ("abc", "maybe", "soon", "Lost") leave the existing
            // values untouched, and a null value leaves Keyword null.
            var request = new OrderQueryRequest { MinAmount = 5, IsPaid = true, From = DateTime.MinValue, Status = OrderStatus.Paid };
            request.Filters.AddRange(new[] { F("MinAmount", Equal, "abc"), F("IsPaid", Equal, "maybe"), F("From", Equal, "soon"),
                F("Status", Equal, "Lost"), F("Keyword", Equal, null) });
            request.MapFiltersToProperties();
            Assert.Equal((5, true, DateTime.MinValue, OrderStatus.Paid, null), (request.MinAmount, request.IsPaid, request.From, request.Status, request.Keyword));

            // "0" becomes false, the numeric string "2" becomes Shipped, and an empty string
            // leaves MinAmount at 5.
            request.Filters = new List<FieldFilter> { F("IsPaid", Equal, "0"), F("Status", Equal, "2"), F("MinAmount", Equal, "") };
            request.MapFiltersToProperties();
            Assert.Equal((5, false, OrderStatus.Shipped), (request.MinAmount, request.IsPaid, request.Status));

            // A boxed long converts to the enum by number: 1 gives Paid.
            request.Filters = new List<FieldFilter> { F("Status", Equal, 1L) };
            request.MapFiltersToProperties();
            Assert.Equal(OrderStatus.Paid, request.Status);
        }
    }
}
