/*
 * Resets a tissue processing batch, with an integer offset.
 */
namespace Models.Request.TissueProcessing
{
    public class ResetTissueProcessingRequest
    {
        public string BatchId { get; set; }
        public int Offset { get; set; }
    }
}
