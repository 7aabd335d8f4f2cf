namespace Models.Request.Grossing
{
    /// <summary>
    /// The gross description of a case study, as text and as a recorded file.
    /// </summary>
    public class AddGrossDescriptionFileRequest
    {
        public string StudyId { get; set; }
        public string GrossDescription { get; set; }
        public string GrossDescriptionFile { get; set; }
    }
}
