/*
 * Holds a tenant id per async flow, reading zero until one is set.
 */
namespace RALVAVEX.FreesqlContext
{
    public class TenantManager
    {
        private static AsyncLocal<long> _asyncLocal = new AsyncLocal<long>();
        public static long Current { get => _asyncLocal.Value; set => _asyncLocal.Value = value; }
    }
}
