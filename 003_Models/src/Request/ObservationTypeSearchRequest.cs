/*
 * Adds a nullable enabled flag to paged, keyword and sorted search.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class ObservationTypeSearchRequest : SearchAndSortRequest
    {
        public bool? IsEnable { get; set; }
    }
}
