namespace Models.Request.Grossing
{
    /// <summary>
    /// One gross image file to add to a case study.
    /// </summary>
    public class AddGrossImageFileRequest
    {
        public string StudyId { get; set; }
        public string GrossImageFile { get; set; }
    }
}
