/*
 * Starts processing a cassette batch with a mode and a countdown in seconds; all three are marked
 * required.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request.TissueProcessing
{
    public class StartTissueProcessingRequest
    {
        [Required]
        public string CassetteBatchId { get; set; }
        [Required]
        public int Mode { get; set; }
        [Required]
        public int CountDownSecond { get; set; }
    }
}
