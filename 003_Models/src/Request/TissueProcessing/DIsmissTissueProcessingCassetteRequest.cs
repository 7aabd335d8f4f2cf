using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Request.TissueProcessing
{
    public class DismissTissueProcessingCassetteRequest
    {
        public string SessionId { get; set; }
        public string CassetteId { get; set; }
        /// <summary>
        /// An empty CassetteIds list passes Required, and only null is rejected.
        /// </summary>
        [Required]
        public List<string> CassetteIds { get; set; }
        [Required]
        public string CassetteBatchId { get; set; }
    }
}
