/*
 * Runs FreeSql select queries as one page of rows plus a total row count, and wraps the results in
 * PageList objects. Each query overload counts the matching rows first, then applies Page with the
 * requested index and size and loads the list. Request-based overloads then pass the rows and
 * count to ConvertPageList, which derives TotalPages through GetTotalPages. When a
 * PagingBaseRequest sets UsePropertySort, the typed overloads render their projection to SQL with
 * property-named aliases and re-enter through the raw-SQL overload, which wraps that SQL in an
 * object select and sorts by quoted property names. Otherwise request sort fields are applied with
 * OrderByPropertyName on the typed query. ToPageList converts an existing page to another item
 * type with AutoMapper and keeps its paging figures.
 */
using AutoMapper;
using FreeSql;
using RALVAVEX.Utility.Extenisons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace RALVAVEX.FreesqlContext.Extensions
{
    /// <summary>
    /// Static holder for the paging extensions; it keeps no state, so each call works only on the
    /// query and request it is given.
    /// </summary>
    public static class PageExtensions
    {
        /// <summary>
        /// Simplest overload: page index and size are passed directly, no sorting is applied, and
        /// FreeSql maps each row onto TResponse. IndexFrom is set to 1, so callers should pass
        /// one-based page numbers.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, TResponse>(this ISelect<T> query, int pageIndex, int pageSize) where T : class
        {
            // Count(out total) sits before Page, so total covers every row matching the filters,
            // not just this page; e.g. 45 matches with pageSize 10 and pageIndex 5 gives total 45
            // and at most 5 items.
            var result = await query.Count(out long total).Page(pageIndex, pageSize).ToListAsync<TResponse>();
            // Built inline instead of through ConvertPageList because there is no
            // PagingBaseRequest here to read the index and size from.
            return new PageList<TResponse>
            {
                Items = result,
                PageIndex = pageIndex,
                PageSize = pageSize,
                TotalCount = total,
                IndexFrom = 1,
                TotalPages = GetTotalPages(total, pageSize)
            };
        }
        /// <summary>
        /// Pages an untyped select, normally one wrapping raw SQL, and loads rows as T. Typed
        /// property expressions are not available on an object select, so request.Sorts are turned
        /// into raw ORDER BY text whose column names are corrected against the public properties of
        /// T.
        /// </summary>
        public static async Task<IPageList<T>> ToListPagedAsync<T>(this ISelect<object> query, PagingBaseRequest request) where T : class
        {
            var sorts = request.Sorts;
            // When HasValue reports no sorts, no ORDER BY is added and the page is taken in
            // whatever order the database returns.
            if (sorts.HasValue())
            {
                //重新构造sort，将字段修正和T中的属性一致，解决sql语句where后相关字段大小写不一的问题,兼容支持postgresql使用双引号的处理
                var propertyNames = typeof(T).GetProperties().Select(r => r.Name).ToList();
                // Sorts are added in list order, so the first entry acts as the primary key and
                // later entries only break ties.
                foreach (var item in sorts)
                {
                    var field = item.Field;
                    if (!string.IsNullOrEmpty(item.Field))
                    {
                        // Case-insensitive lookup; e.g. a requested field "createtime" resolves to
                        // "CreateTime" when T declares that property. Fields matching no property
                        // of T are skipped without error, so only names T declares ever reach the
                        // ORDER BY text.
                        var trueName = propertyNames.FirstOrDefault(r => r.Equals(field, StringComparison.OrdinalIgnoreCase));
                        if (!string.IsNullOrEmpty(trueName))
                        {
                            // The quoted name must match the column alias of the wrapped SQL
                            // exactly, including case. An ascending sort adds no keyword and a
                            // descending one appends desc, e.g. CreateTime in double quotes
                            // followed by desc.
                            query.OrderBy($"\"{trueName}\" {(item.IsAsc() ? "" : "desc")}");
                        }
                    }
                }
            }
            // Same count-then-page order as the other overloads; the ORDER BY added above is
            // already part of the query when the page is taken, so page boundaries follow the
            // requested sort.
            var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync<T>();

            return ConvertPageList(result, total, request);
        }
        /// <summary>
        /// Property-sort entry point: raw SQL text becomes a FreeSql select over that SQL, then the
        /// ISelect&lt;object&gt; overload sorts, counts and pages it. IFreeSql is required because
        /// a bare string has no connection to build a select from.
        /// </summary>
        public static async Task<IPageList<T>> ToListPagedAsync<T>(this string sql, PagingBaseRequest request, IFreeSql freeSql) where T : class
        {
            // The typed overloads pass their optional freeSql argument straight through, so
            // leaving it null while UsePropertySort is set ends in this exception instead of a
            // query.
            if (freeSql == null)
            {
                throw new Exception("新版分页查询(IgnoreAlias=true)freesql对象不能为空");
            }
            // WithSql makes the given SQL the source of the select, so counting, sorting and
            // paging are layered on top of it, and its column aliases are what the quoted sort
            // names must match.
            return await ToListPagedAsync<T>(freeSql.Select<object>().WithSql(sql), request);
        }
        /// <summary>
        /// Pages a single-table query and lets FreeSql map rows onto TResponse by member name, with
        /// no explicit projection. The new() constraint exists because the property-sort branch
        /// builds its SQL from the selector new TResponse().
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, TResponse>(this ISelect<T> query, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where TResponse : class, new()
        {
            var sorts = request.Sorts;
            // UsePropertySort picks the sorting strategy: quoted property aliases over generated
            // SQL, or request fields applied to the typed query.
            if (request.UsePropertySort)
            {
                // FieldAliasOptions.AsProperty aliases each generated column with its TResponse
                // property name, which is what lets the raw-SQL overload find sort columns by
                // property name.
                return await query.ToSql(a => new TResponse(), FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Runs before the sort loop, so the request has been prepared from the TResponse
                // type by the time its sort items are read.
                request.SetSortFieldMapping(typeof(TResponse));
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        // Items with an empty field are skipped; each remaining one is added by
                        // property name, ascending or descending per IsAsc, and the returned query
                        // replaces the previous reference.
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                // Rows are counted before paging, then one page is fetched and mapped to TResponse
                // by FreeSql.
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync<TResponse>();

                return ConvertPageList(result, total, request);
            }


        }
        /// <summary>
        /// Single-table overload with an explicit projection. The same select expression generates
        /// the aliased SQL on the property-sort branch and shapes each row on the direct branch.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, TResponse>(this ISelect<T> query, Expression<Func<T, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                // Only the projection is rendered to SQL, so only TResponse members exist as sort
                // columns in the raw-SQL overload.
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                var sorts = request.Sorts;
                //不使用propertysort就得设置字段相关的排序映射，不然
                request.SetSortFieldMapping(select.Body);
                // The projection body was handed to SetSortFieldMapping just before this, so the
                // request is prepared from the same expression that builds the rows before any
                // sort is applied.
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                // ToListAsync(select) applies the projection to the paged rows only; total was
                // already counted on the unpaged query.
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Two-table form of the same pattern. This overload and every higher-arity one below
        /// differ only in the number of source types in the query and selector, up to sixteen in
        /// the last, so a change to sorting or paging has to be repeated in each to keep them
        /// consistent.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, TResponse>(this ISelect<T, T1> query, Expression<Func<T, T1, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Here the mapping is set from the projection body, which can reference both
                // tables, before the sort list is read.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        // Sort fields are applied in request order to the joined query; empty
                        // fields are ignored.
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                // The projection runs over both joined tables for the current page only.
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Three-table variant: the property-sort branch delegates to the raw-SQL overload with the
        /// projection's SQL, otherwise the joined query is sorted by property name.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, TResponse>(this ISelect<T, T1, T2> query, Expression<Func<T, T1, T2, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Mapping is prepared from the projection covering all three tables before
                // sorting.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Four-table variant with the same two branches; freeSql is used only on the
        /// UsePropertySort branch.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, TResponse>(this ISelect<T, T1, T2, T3> query, Expression<Func<T, T1, T2, T3, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Projection body drives the sort mapping for the four-table select.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Five-table variant; the total is counted on the joined, filtered query before paging, as
        /// in the other overloads.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, TResponse>(this ISelect<T, T1, T2, T3, T4> query, Expression<Func<T, T1, T2, T3, T4, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Mapping comes from the projection across the five tables before sorts are read.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Six-table variant; identical flow, wider selector.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, TResponse>(this ISelect<T, T1, T2, T3, T4, T5> query, Expression<Func<T, T1, T2, T3, T4, T5, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the six-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Seven-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the seven-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Eight-table variant; a null freeSql matters only when UsePropertySort is set.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the eight-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Nine-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the nine-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Ten-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8, T9> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the ten-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Eleven-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the eleven-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Twelve-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class where T11 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the twelve-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Thirteen-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class where T11 : class where T12 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the thirteen-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Fourteen-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class where T11 : class where T12 : class where T13 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the fourteen-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Fifteen-table variant; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class where T11 : class where T12 : class where T13 : class where T14 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the fifteen-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Sixteen-table variant, the widest select these extensions cover; identical flow.
        /// </summary>
        public static async Task<IPageList<TResponse>> ToListPagedAsync<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, TResponse>(this ISelect<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> query, Expression<Func<T, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, TResponse>> select, PagingBaseRequest request, IFreeSql freeSql = null) where T : class where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class where T11 : class where T12 : class where T13 : class where T14 : class where T15 : class where TResponse : class
        {
            if (request.UsePropertySort)
            {
                return await query.ToSql(select, FieldAliasOptions.AsProperty).ToListPagedAsync<TResponse>(request, freeSql);
            }
            else
            {
                // Sort mapping is taken from the sixteen-table projection.
                request.SetSortFieldMapping(select.Body);
                var sorts = request.Sorts;
                if (sorts.HasValue())
                {
                    foreach (var item in sorts)
                    {
                        if (item.Field.HasValue())
                            query = query.OrderByPropertyName(item.Field, item.IsAsc());
                    }
                }
                // Count first, then page, then project, as in every overload above.
                var result = await query.Count(out long total).Page(request.PageIndex, request.PageSize).ToListAsync(select);

                return ConvertPageList(result, total, request);
            }

        }
        /// <summary>
        /// Used by every request-based overload: PageIndex and PageSize are copied from the
        /// request, not read back from the query, and IndexFrom is fixed at 1.
        /// </summary>
        private static IPageList<TResponse> ConvertPageList<TResponse>(List<TResponse> list, long total, PagingBaseRequest pagingSearch)
        {
            return new PageList<TResponse>
            {
                Items = list,
                PageIndex = pagingSearch.PageIndex,
                PageSize = pagingSearch.PageSize,
                TotalCount = total,
                IndexFrom = 1,
                TotalPages = GetTotalPages(total, pagingSearch.PageSize)
            };
        }
        /// <summary>
        /// Rounds up so a partly filled last page still counts: 45 rows with pageSize 10 gives
        /// Ceiling(4.5) = 5, and 0 rows gives 0.
        /// </summary>
        private static int GetTotalPages(long totalCount, int pageSize)
        {
            // Dividing by a zero page size would yield infinity or NaN as a double, which has no
            // meaningful int value, so zero pages is reported instead.
            if (pageSize == 0)
            {
                return 0;
            }

            // The division is done in double so the fraction survives for Ceiling; the int cast
            // assumes the page count fits in an int.
            return (int)Math.Ceiling(totalCount / (double)pageSize);
        }
        /// <summary>
        /// Converts a page of T into a page of TResponse. Only Items goes through the mapper, so
        /// AutoMapper needs a mapping from T to TResponse configured; all paging figures are copied
        /// unchanged.
        /// </summary>
        public static IPageList<TResponse> ToPageList<T, TResponse>(this IPageList<T> pageList, IMapper mapper)
        {
            return new PageList<TResponse>
            {
                Items = mapper.Map<List<TResponse>>(pageList.Items),
                PageIndex = pageList.PageIndex,
                PageSize = pageList.PageSize,
                TotalCount = pageList.TotalCount,
                IndexFrom = pageList.IndexFrom,
                TotalPages = pageList.TotalPages,
            };
        }
    }
}
