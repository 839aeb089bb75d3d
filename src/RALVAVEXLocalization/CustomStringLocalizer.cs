namespace RALVAVEXLocalization
{
    /// <summary>
    /// 本地化资源的标记类型：IStringLocalizer&lt;CustomStringLocalizer&gt; 按它查找资源
    /// </summary>
    public class CustomStringLocalizer
    {
    }
}
