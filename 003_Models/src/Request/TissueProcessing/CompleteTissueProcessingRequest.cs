/*
 * Names the tissue processing session and batch to complete.
 */
namespace Models.Request.TissueProcessing
{
    public class CompleteTissueProcessingRequest
    {
        public string SessionId { get; set; }
        public string BatchId { get; set; }
    }
}
