/*
 * Plain data holder with three settable string properties and one string list, none validated or
 * set here.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Request.TissueProcessing
{
    public class DismissTissueProcessingCassetteRequest
    {
        public string SessionId { get; set; }
        public string CassetteId { get; set; }
        /// <summary>
        /// Starts as null, since nothing here creates the list.
        /// </summary>
        public List<string> CassetteIds { get; set; }
        public string CassetteBatchId { get; set; }
    }
}
