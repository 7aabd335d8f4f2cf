/*
 * Names the session and batch to stop; only the integer session mode is marked required.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request.TissueProcessing
{
    public class StopTissueProcessingRequest
    {
        public string SessionId { get; set; }
        public string BatchId { get; set; }
        [Required]
        public int SessionMode { get; set; }
    }
}
