/*
 * Defines the supported database providers and a mutable settings object for a context: provider,
 * connection string, SQL tracking, schema auto-sync and command timeout. Every constructor sets
 * the provider and the connection string. Settings not given as arguments keep their property
 * defaults.
 */
namespace RALVAVEX.FreesqlContext
{
    public enum DataProvider
    {
        MySql, SqlServer, PostgreSQL, Sqlite
    }
    public class FreeDbContextOption
    {
        /// <summary>
        /// False unless set directly or passed to the five-argument constructor.
        /// </summary>
        public bool IsUseAutoSyncStructure { get; set; }

        public string ConnectionString { get; set; }

        public bool IsOpenSqlTrack
        {
            get; set;
        }

        public DataProvider DataProvider { get; set; }

        /// <summary>
        /// The first constructor leaves this at 2000: new FreeDbContextOption(DataProvider.Sqlite,
        /// cs) gives a 2000 ms timeout, with auto-sync and tracking both false.
        /// </summary>
        public int SqlTimeoutMilliseconds { get; set; } = 2000;

        public FreeDbContextOption(DataProvider dataProvider, string connectionString, bool isOpenSqlTrack = false)
        {
            DataProvider = dataProvider;
            ConnectionString = connectionString;
            IsOpenSqlTrack = isOpenSqlTrack;
        }

        public FreeDbContextOption(DataProvider dataProvider, string connectionString, int sqlTimeoutMilliseconds, bool isOpenSqlTrack = false)
        {
            DataProvider = dataProvider;
            ConnectionString = connectionString;
            SqlTimeoutMilliseconds = sqlTimeoutMilliseconds;
            IsOpenSqlTrack = isOpenSqlTrack;
        }

        public FreeDbContextOption(DataProvider dataProvider, string connectionString, int sqlTimeoutMilliseconds, bool isUseAutoSyncStructure, bool isOpenSqlTrack = false)
        {
            DataProvider = dataProvider;
            ConnectionString = connectionString;
            IsUseAutoSyncStructure = isUseAutoSyncStructure;
            SqlTimeoutMilliseconds = sqlTimeoutMilliseconds;
            IsOpenSqlTrack = isOpenSqlTrack;
        }
    }
}
