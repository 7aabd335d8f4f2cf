namespace Models.Request.Grossing
{
    /// <summary>
    /// Ends grossing of a case study, saying where the rest of the specimen is stored.
    /// </summary>
    public class FinishGrossingRequest
    {
        public string StudyId { get; set; }
        public bool InStorage { get; set; }
        public string StorageCode { get; set; }
        public byte? StorageBoxNumber { get; set; }
    }
}
