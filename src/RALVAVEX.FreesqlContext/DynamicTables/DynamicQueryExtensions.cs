/*
 * Adds two extension entry points to every FreeSql ISelect type from one to ten entity types. Each
 * one hands the query to a shared core routine and casts the result back to the caller's own
 * ISelect type. ApplyDynamicQuery passes the DynamicQueryRequest and an optional SubQueryResponse
 * to ApplyDynamicQueryCore and uses a direct cast. ApplyDynamicSubQuery passes only the request to
 * ApplyDynamicSubQueryCore and uses an as-cast. No overload keeps state or does work of its own,
 * so all query-building behaviour lives in the two core routines.
 */
using FreeSql;
using RALVAVEX.DTO.Models.DynamicTables;
 



namespace RALVAVEX.FreesqlContext.DynamicTables
{
    /// <summary>
    /// Holds only extension methods. The overload is picked by the ISelect arity of the receiver,
    /// so a caller with a three-type query binds to the T1, T2, T3 version without naming type
    /// arguments.
    /// </summary>
    public static class DynamicQueryExtensions
    {
        // 扩展方法：为任意ISelect<T1...TN>提供支持（使用所有类型参数）
        public static ISelect<T1> ApplyDynamicQuery<T1>(
            this ISelect<T1> query,
            DynamicQueryRequest request, SubQueryResponse subQueryResponse = null)
            where T1 : class
        {
            // The direct cast throws InvalidCastException here if the core result does not
            // implement ISelect<T1>, so a mismatch shows up at this call rather than further down
            // the chain.
            return (ISelect<T1>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        /// <summary>
        /// Two-type variant. Returning ISelect&lt;T1, T2&gt; keeps the caller's own query type, so
        /// the result can be chained exactly like the query that was passed in.
        /// </summary>
        public static ISelect<T1, T2> ApplyDynamicQuery<T1, T2>(
            this ISelect<T1, T2> query,
            DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class
        {
            // subQueryResponse defaults to null and is passed on unchanged. What happens when it
            // is null is decided inside ApplyDynamicQueryCore, not here.
            return (ISelect<T1, T2>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        public static ISelect<T1, T2, T3> ApplyDynamicQuery<T1, T2, T3>(
            this ISelect<T1, T2, T3> query,
            DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class
        {
            return (ISelect<T1, T2, T3>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        /// <summary>
        /// From here up, the overloads differ only in arity and in the matching class constraints.
        /// A wider query would need another overload, because no method here accepts a larger
        /// ISelect.
        /// </summary>
        public static ISelect<T1, T2, T3, T4> ApplyDynamicQuery<T1, T2, T3, T4>(
            this ISelect<T1, T2, T3, T4> query,
            DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class where T4 : class
        {
            return (ISelect<T1, T2, T3, T4>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        public static ISelect<T1, T2, T3, T4, T5> ApplyDynamicQuery<T1, T2, T3, T4, T5>(
            this ISelect<T1, T2, T3, T4, T5> query,
            DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class
        {
            // Each overload passes its own receiver reference, so the core works on the exact
            // query instance the caller built.
            return (ISelect<T1, T2, T3, T4, T5>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        public static ISelect<T1, T2, T3, T4, T5, T6> ApplyDynamicQuery<T1, T2, T3, T4, T5, T6>(
          this ISelect<T1, T2, T3, T4, T5, T6> query,
          DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class
          where T4 : class where T5 : class where T6 : class
        {
            return (ISelect<T1, T2, T3, T4, T5, T6>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7> ApplyDynamicQuery<T1, T2, T3, T4, T5, T6, T7>(
         this ISelect<T1, T2, T3, T4, T5, T6, T7> query,
         DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class
         where T4 : class where T5 : class where T6 : class where T7 : class
        {
            return (ISelect<T1, T2, T3, T4, T5, T6, T7>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7, T8> ApplyDynamicQuery<T1, T2, T3, T4, T5, T6, T7, T8>(
        this ISelect<T1, T2, T3, T4, T5, T6, T7, T8> query,
        DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class
        where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class
        {
            return (ISelect<T1, T2, T3, T4, T5, T6, T7, T8>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9> ApplyDynamicQuery<T1, T2, T3, T4, T5, T6, T7, T8, T9>(
        this ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9> query,
        DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class
        where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class
        {
            return (ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> ApplyDynamicQuery<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(
        this ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> query,
        DynamicQueryRequest request, SubQueryResponse subQueryResponse = null) where T1 : class where T2 : class where T3 : class
        where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class
        {
            // Ten is the widest arity covered. A query built over more entity types finds no
            // ApplyDynamicQuery overload in this class.
            return (ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>)query.ApplyDynamicQueryCore(request, subQueryResponse);
        }

        #region 子查询条件

        /// <summary>
        /// Sub-query variants take no SubQueryResponse, so only the request reaches
        /// ApplyDynamicSubQueryCore.
        /// </summary>
        public static ISelect<T1> ApplyDynamicSubQuery<T1>(
            this ISelect<T1> query,
            DynamicQueryRequest request) where T1 : class
        {
            // The as-cast yields null instead of throwing when the core result is not an
            // ISelect<T1>. A caller chaining on the result would then fail later with a
            // NullReferenceException rather than at this line.
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1>;
        }

        public static ISelect<T1, T2> ApplyDynamicSubQuery<T1, T2>(
            this ISelect<T1, T2> query,
            DynamicQueryRequest request) where T1 : class where T2 : class
        {
            // Two-type sub-query form. It differs from the matching ApplyDynamicQuery overload
            // only in the missing SubQueryResponse argument and in using an as-cast.
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2>;
        }

        public static ISelect<T1, T2, T3> ApplyDynamicSubQuery<T1, T2, T3>(
            this ISelect<T1, T2, T3> query,
            DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class
        {
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3>;
        }

        public static ISelect<T1, T2, T3, T4> ApplyDynamicSubQuery<T1, T2, T3, T4>(
            this ISelect<T1, T2, T3, T4> query,
            DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class where T4 : class
        {
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3, T4>;
        }

        public static ISelect<T1, T2, T3, T4, T5> ApplyDynamicSubQuery<T1, T2, T3, T4, T5>(
            this ISelect<T1, T2, T3, T4, T5> query,
            DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class where T4 : class where T5 : class
        {
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3, T4, T5>;
        }

        public static ISelect<T1, T2, T3, T4, T5, T6> ApplyDynamicSubQuery<T1, T2, T3, T4, T5, T6>(
          this ISelect<T1, T2, T3, T4, T5, T6> query,
          DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class
          where T4 : class where T5 : class where T6 : class
        {
            // Returns whatever the as-cast gives, which may be null. Any null check is left to the
            // caller.
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3, T4, T5, T6>;
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7> ApplyDynamicSubQuery<T1, T2, T3, T4, T5, T6, T7>(
         this ISelect<T1, T2, T3, T4, T5, T6, T7> query,
         DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class
         where T4 : class where T5 : class where T6 : class where T7 : class
        {
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3, T4, T5, T6, T7>;
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7, T8> ApplyDynamicSubQuery<T1, T2, T3, T4, T5, T6, T7, T8>(
        this ISelect<T1, T2, T3, T4, T5, T6, T7, T8> query,
        DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class
        where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class
        {
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3, T4, T5, T6, T7, T8>;
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9> ApplyDynamicSubQuery<T1, T2, T3, T4, T5, T6, T7, T8, T9>(
        this ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9> query,
        DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class
        where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class
        {
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9>;
        }

        public static ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> ApplyDynamicSubQuery<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(
        this ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> query,
        DynamicQueryRequest request) where T1 : class where T2 : class where T3 : class
        where T4 : class where T5 : class where T6 : class where T7 : class where T8 : class where T9 : class where T10 : class
        {
            // Ten-type end of the sub-query set, so both entry points cover the same arities.
            return query.ApplyDynamicSubQueryCore(request) as ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>;
        }
        #endregion
    }
}
