/*
 * Exercises the paging extensions on FreeSql selects and raw SQL against the 25 seeded orders,
 * asserting both page contents and paging figures. Several paths must yield the same page 2: a
 * select ordered by SQL, a lambda projection, property sort through a passed IFreeSql, raw SQL, a
 * two-table join and a dynamic query. ToPageList is then checked to map items with AutoMapper
 * while copying the paging figures unchanged.
 */
using AutoMapper;
using RALVAVEX.DTO.Models.DynamicTables;
using RALVAVEX.FreesqlContext.DynamicTables;
using RALVAVEX.FreesqlContext.Extensions;
using Xunit;

namespace RALVAVEX.FreesqlContext.Tests
{
    public class PageTests
    {
        static PageTests() => _ = Db.Fsql;

        /// <summary>
        /// Amounts are i * 10 for i from 1 to 25. Descending page 2 of size 10 therefore holds
        /// orders 15 down to 6, that is 150, 140, ..., 60.
        /// </summary>
        private static readonly decimal[] SecondPageDescending = Enumerable.Range(6, 10).Reverse().Select(i => i * 10m).ToArray();

        /// <summary>
        /// Always page 2 of 10 with one descending sort. Callers vary the field's case (amount,
        /// AMOUNT, Amount) and every variant sorts.
        /// </summary>
        private static PagingBaseRequest Request(string field, bool usePropertySort = false)
        {
            var request = new PagingBaseRequest { PageIndex = 2, PageSize = 10, UsePropertySort = usePropertySort };
            request.Sorts.Add(new PagingSort { Field = field, Order = "desc" });
            return request;
        }

        [Fact]
        public async Task ToListPagedAsync_ReturnsOneSortedPageWithItsFigures()
        {
            var page = await Db.Fsql.Select<SalesOrder>().ToListPagedAsync<SalesOrder, OrderResponse>(Request("amount"));

            // 25 rows at 10 per page give 3 pages. IndexFrom is 1, so PageIndex 2 is the second
            // page.
            Assert.Equal((10, 25L, 3, 1, 2, 10), (page.Items.Count, page.TotalCount, page.TotalPages, page.IndexFrom, page.PageIndex, page.PageSize));
            Assert.Equal(SecondPageDescending, page.Items.Select(o => o.Amount));
        }

        [Fact]
        public async Task ToListPagedAsync_SortsByTheResponseFieldInEveryPath()
        {
            var orders = Db.Fsql.Select<SalesOrder>();
            // The first entry orders by quoted SQL and pages by index and size. The third sets
            // UsePropertySort, which needs the IFreeSql argument (see the throwing case below).
            // The last pages a raw SQL string.
            var pages = new[]
            {
                await orders.OrderBy("a.\"Amount\" DESC").ToListPagedAsync<SalesOrder, OrderResponse>(2, 10),
                await Db.Fsql.Select<SalesOrder>().ToListPagedAsync(a => new OrderResponse { Id = a.Id, Amount = a.Amount }, Request("AMOUNT")),
                await Db.Fsql.Select<SalesOrder>().ToListPagedAsync<SalesOrder, OrderResponse>(Request("amount", true), Db.Fsql),
                await "SELECT \"Id\", \"Amount\" FROM \"SalesOrder\"".ToListPagedAsync<OrderResponse>(Request("Amount"), Db.Fsql)
            };
            Assert.All(pages, page => Assert.Equal(SecondPageDescending, page.Items.Select(o => o.Amount)));
            Assert.Equal(3, pages[0].TotalPages);

            // CustomerId is i % 3 + 1, giving Gamma 8 orders, Beta 9 and Alpha 8. Sorted by name
            // descending, rows 11 to 20 are the last 7 Beta and the first 3 Alpha.
            var beta7Alpha3 = Enumerable.Repeat("Beta", 7).Concat(Enumerable.Repeat("Alpha", 3));
            foreach (var usePropertySort in new[] { false, true })
            {
                // The sort field customerName matches the projected property filled from b.Name,
                // both with and without property sort.
                var page = await Db.Fsql.Select<SalesOrder, Customer>().Where("a.\"CustomerId\" = b.\"Id\"")
                    .ToListPagedAsync((a, b) => new OrderResponse { Id = a.Id, CustomerName = b.Name }, Request("customerName", usePropertySort), Db.Fsql);
                Assert.Equal(beta7Alpha3, page.Items.Select(o => o.CustomerName));
            }

            // Property sort without an IFreeSql argument throws a plain Exception, and its message
            // text is checked.
            Assert.Contains("freesql对象不能为空", (await Assert.ThrowsAsync<Exception>(() =>
                Db.Fsql.Select<SalesOrder>().ToListPagedAsync<SalesOrder, OrderResponse>(Request("Amount", true)))).Message);
            // PageSize 0 returns all 25 rows and reports zero pages.
            var unpaged = await Db.Fsql.Select<SalesOrder>().ToListPagedAsync<SalesOrder, OrderResponse>(new PagingBaseRequest { PageSize = 0 });
            Assert.Equal((0, 25), (unpaged.TotalPages, unpaged.Items.Count));

            // PageIndex is left unset, and the expected rows below are the first three.
            var dynamicRequest = new DynamicQueryRequest { DynamicCode = "order", PageSize = 3 };
            dynamicRequest.DynamicSorts.Add(new SortCondition { FieldName = "CustomerName", Direction = SortDirection.Desc });
            dynamicRequest.DynamicSorts.Add(new SortCondition { FieldName = "Amount", Direction = SortDirection.Desc, Priority = 1 });
            var sorted = await Db.Fsql.Select<SalesOrder, Customer>().Where("a.\"CustomerId\" = b.\"Id\"").ApplyDynamicQuery(dynamicRequest)
                .ToListPagedAsync((a, b) => new OrderResponse { Amount = a.Amount, CustomerName = b.Name }, dynamicRequest);
            // Gamma sorts first, and its orders i = 23, 20 and 17 carry the top amounts. This
            // shows CustomerName is applied before Amount.
            Assert.Equal(new[] { ("Gamma", 230m), ("Gamma", 200m), ("Gamma", 170m) }, sorted.Items.Select(o => (o.CustomerName, o.Amount)));
        }

        [Fact]
        public async Task ToPageList_MapsItemsAndKeepsThePagingFigures()
        {
            // Maps OrderResponse to Customer, copying Id by name and Code into Name.
            var mapper = new MapperConfiguration(c => c.CreateMap<OrderResponse, Customer>().ForMember(m => m.Name, o => o.MapFrom(r => r.Code))).CreateMapper();
            // Sorted by Id descending, page 2 holds orders 15 down to 6, so the first mapped Name
            // is SO015.
            var page = await Db.Fsql.Select<SalesOrder>().ToListPagedAsync<SalesOrder, OrderResponse>(Request("Id"));

            var mapped = page.ToPageList<OrderResponse, Customer>(mapper);
            // The mapped page keeps every paging figure of the source page.
            Assert.Equal((10, 25L, 3, 1, 2, 10), (mapped.Items.Count, mapped.TotalCount, mapped.TotalPages, mapped.IndexFrom, mapped.PageIndex, mapped.PageSize));
            Assert.Equal(page.Items.Select(o => (o.Id, o.Code)), mapped.Items.Select(c => (c.Id, c.Name)));
            Assert.Equal("SO015", mapped.Items[0].Name);
        }
    }
}
