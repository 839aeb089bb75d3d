using Microsoft.Extensions.Configuration;

namespace RALVAVEX.DbConnectionString
{
    /// <summary>
    /// 数据库类型，即配置 ConnectionStrings 中连接串的名称
    /// </summary>
    public enum DBType
    {
        Main, Log
    }

    public static class DbConnectionStringExtensions
    {
        /// <summary>
        /// 读取配置 ConnectionStrings 中的连接串，只读时取名称为 {DBType}ReadOnly 的从库连接串
        /// </summary>
        public static string GetRALVAVEXConnectionString(this IConfiguration configuration, DBType dbType, bool readOnly = false)
        {
            return configuration.GetConnectionString(readOnly ? $"{dbType}ReadOnly" : dbType.ToString());
        }
    }
}
