namespace Bravarel.Client.Model
{
    /// <summary>
    /// One page of a list the API returns, with the position of the page in the whole list.
    /// </summary>
    public class PagedResult<T>
    {
        public int CurrentPage { get; set; }

        public int PageSize { get; set; }

        public int FirstRowIndex { get; set; }

        public int LastRowIndex { get; set; }

        public List<T> Results { get; set; } = new List<T>();

        /// <summary>
        /// Statistics of the call, filled in by the controllers that read the response headers.
        /// </summary>
        public Statistics Statistics { get; set; }
    }
}
