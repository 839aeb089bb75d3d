// FreeSql 的替身：为 RALVAVEX.FreesqlContext 编写，每种元数一个薄类，泛型参数即查询的表。
using System.Linq.Expressions;

namespace FreeSql.Internal
{
    internal partial class FreeSqlCore
    {
        public ISelect<T1> Select<T1>() => new Select1Provider<T1>(this);
        public ISelect<T1, T2> Select<T1, T2>() => new Select2Provider<T1, T2>(this);
        public ISelect<T1, T2, T3> Select<T1, T2, T3>() => new Select3Provider<T1, T2, T3>(this);
        public ISelect<T1, T2, T3, T4> Select<T1, T2, T3, T4>() => new Select4Provider<T1, T2, T3, T4>(this);
        public ISelect<T1, T2, T3, T4, T5> Select<T1, T2, T3, T4, T5>() => new Select5Provider<T1, T2, T3, T4, T5>(this);
        public ISelect<T1, T2, T3, T4, T5, T6> Select<T1, T2, T3, T4, T5, T6>() => new Select6Provider<T1, T2, T3, T4, T5, T6>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7> Select<T1, T2, T3, T4, T5, T6, T7>() => new Select7Provider<T1, T2, T3, T4, T5, T6, T7>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8> Select<T1, T2, T3, T4, T5, T6, T7, T8>() => new Select8Provider<T1, T2, T3, T4, T5, T6, T7, T8>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9>() => new Select9Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>() => new Select10Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>() => new Select11Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>() => new Select12Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>() => new Select13Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>() => new Select14Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>() => new Select15Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(this);
        public ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>() => new Select16Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(this);
    }

    public class Select1Provider<T1> : Select0Provider<ISelect<T1>>, ISelect<T1>
    {
        internal Select1Provider(FreeSqlCore orm) : base(orm, typeof(T1)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        /// <summary>
        /// The fieldAlias argument is ignored here and in every other arity below. In FreeSql it
        /// chooses whether projected columns are aliased by index or by property name, and this
        /// stub's enum offers only AsProperty.
        /// </summary>
        public string ToSql<TReturn>(Expression<Func<T1, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select2Provider<T1, T2> : Select0Provider<ISelect<T1, T2>>, ISelect<T1, T2>
    {
        internal Select2Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select3Provider<T1, T2, T3> : Select0Provider<ISelect<T1, T2, T3>>, ISelect<T1, T2, T3>
    {
        internal Select3Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select4Provider<T1, T2, T3, T4> : Select0Provider<ISelect<T1, T2, T3, T4>>, ISelect<T1, T2, T3, T4>
    {
        internal Select4Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select5Provider<T1, T2, T3, T4, T5> : Select0Provider<ISelect<T1, T2, T3, T4, T5>>, ISelect<T1, T2, T3, T4, T5>
    {
        internal Select5Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select6Provider<T1, T2, T3, T4, T5, T6> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6>>, ISelect<T1, T2, T3, T4, T5, T6>
    {
        internal Select6Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select7Provider<T1, T2, T3, T4, T5, T6, T7> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7>>, ISelect<T1, T2, T3, T4, T5, T6, T7>
    {
        internal Select7Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select8Provider<T1, T2, T3, T4, T5, T6, T7, T8> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8>
    {
        internal Select8Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select9Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9>
    {
        internal Select9Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select10Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
    {
        internal Select10Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select11Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
    {
        internal Select11Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select12Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>
    {
        internal Select12Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select13Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>
    {
        internal Select13Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select14Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>
    {
        internal Select14Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13), typeof(T14)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select15Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>
    {
        internal Select15Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13), typeof(T14), typeof(T15)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }

    public class Select16Provider<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16> : Select0Provider<ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>>, ISelect<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>
    {
        internal Select16Provider(FreeSqlCore orm) : base(orm, typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6), typeof(T7), typeof(T8), typeof(T9), typeof(T10), typeof(T11), typeof(T12), typeof(T13), typeof(T14), typeof(T15), typeof(T16)) { }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, TReturn>> select) => ToListCoreAsync<TReturn>(select);

        public string ToSql<TReturn>(Expression<Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16, TReturn>> select, FieldAliasOptions fieldAlias) => ToSqlCore(select);
    }
}
