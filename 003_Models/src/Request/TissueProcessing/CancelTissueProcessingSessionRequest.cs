/*
 * Names the tissue processing session and batch to cancel.
 */
namespace Models.Request.TissueProcessing
{
    public class CancelTissueProcessingSessionRequest
    {
        public string SessionId { get; set; }
        public string BatchId { get; set; }
    }
}
