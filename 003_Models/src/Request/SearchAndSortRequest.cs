/*
 * Builds paging in layers: TakeSkipRequest pages, GeneralSearchRequest adds a keyword, and
 * SearchAndSortRequest adds a sort field and direction. SearchRequest stands alone with only a
 * keyword.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class TakeSkipRequest
    {
        public int Skip { get; set; }

        /// <summary>
        /// Take defaults to 50 and Skip to 0, so a bare request asks for items 0 through 49.
        /// </summary>
        public int Take { get; set; } = 50;
    }

    public class GeneralSearchRequest : TakeSkipRequest
    {
        public string Keyword { get; set; }
    }

    public class SearchAndSortRequest : GeneralSearchRequest
    {
        public string SortField { get; set; }
        public string SortDir { get; set; }
    }

    public class SearchRequest
    {
        public string Keyword { get; set; }
    }
}
