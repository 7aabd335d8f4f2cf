using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Request.TissueProcessing
{
    public class AssignTissueProcessingCassetteRequest
    {
        public string SessionId { get; set; }
        public string CassetteId { get; set; }
        /// <summary>
        /// Required fails only on a null list, so an empty CassetteIds list still passes
        /// validation.
        /// </summary>
        [Required]
        public List<string> CassetteIds { get; set; }
        [Required]
        public string CassetteBatchId { get; set; }
    }
}
