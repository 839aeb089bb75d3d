namespace RALVAVEX.FreesqlContext
{
    /// <summary>
    /// 多租户实体：TenantManager.Current 大于 0 时，查询只取该租户的行，插入时写入该租户
    /// </summary>
    public interface ITenantEntity
    {
        long TenantId { get; set; }
    }
}
