/*
 * Resumes a tissue processing batch with an integer mode and a countdown in seconds.
 */
namespace Models.Request.TissueProcessing
{
    public class ContinueTissueProcessingRequest
    {
        public string BatchId { get; set; }
        public int Mode { get; set; }
        public int CountDownSecond { get; set; }
    }
}
