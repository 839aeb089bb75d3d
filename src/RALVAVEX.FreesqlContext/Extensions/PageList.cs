/*
 * Describes one page of results: page number and size, the total row count across all pages, the
 * page count, an index offset and the items. PageList starts Items as an empty list, so a page
 * with no rows is never null. The numbers are not computed here; whoever fills the page sets them.
 */
namespace RALVAVEX.FreesqlContext.Extensions
{
    /// <summary>
    /// 分页结果
    /// </summary>
    public interface IPageList<T>
    {
        int PageIndex { get; set; }

        int PageSize { get; set; }

        long TotalCount { get; set; }

        int TotalPages { get; set; }

        int IndexFrom { get; set; }

        IList<T> Items { get; set; }
    }

    public class PageList<T> : IPageList<T>
    {
        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public long TotalCount { get; set; }

        public int TotalPages { get; set; }

        public int IndexFrom { get; set; }

        public IList<T> Items { get; set; } = new List<T>();
    }
}
