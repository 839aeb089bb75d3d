/*
 * Abstract base for database contexts that holds one FreeDbContextOption. The option is either
 * built from a provider, a connection string and flags, or taken as given.
 */
using FreeSql.Internal;

namespace RALVAVEX.FreesqlContext
{
    public abstract class FreeDBContext
    {
        public FreeDbContextOption ContextOption;
        public FreeDBContext(DataProvider dataProvider, string connectionString, bool isOpenSqlTrack=false)
        {
            ContextOption = new FreeDbContextOption(dataProvider, connectionString, isOpenSqlTrack);
        }

        public FreeDBContext(DataProvider dataProvider, string connectionString, bool isOpenSqlTrack = false, int sqlTimeoutMilliseconds = 2000)
        {
            // The timeout goes third because the option constructor takes it before the tracking
            // flag.
            ContextOption = new FreeDbContextOption(dataProvider, connectionString, sqlTimeoutMilliseconds, isOpenSqlTrack);
        }

        public FreeDBContext(DataProvider dataProvider, string connectionString, bool isOpenSqlTrack = false, int sqlTimeoutMilliseconds = 2000, bool isUseAutoSyncStructure = false)
        {
            // The auto-sync and tracking arguments are swapped relative to this signature to match
            // the option constructor's parameter order.
            ContextOption = new FreeDbContextOption(dataProvider, connectionString, sqlTimeoutMilliseconds, isUseAutoSyncStructure,isOpenSqlTrack);
        }
        public FreeDBContext(FreeDbContextOption option)
        {
            // The same option object is kept, so later changes made through the caller's reference
            // also show in ContextOption.
            ContextOption = option;
        }
    }
}
