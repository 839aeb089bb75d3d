/*
 * Exposes a FreeSql UnitOfWorkManager tied to one FreeDBContext-derived context type.
 */
using FreeSql;

namespace RALVAVEX.FreesqlContext.Factory
{
    public interface IUnitOfWorkFactory<T> where T : FreeDBContext
    {
        UnitOfWorkManager UowManger
        {
            get;
        }
    }
}
