namespace Models.Request.Grossing
{
    /// <summary>
    /// Names the case study a grossing step works on.
    /// </summary>
    public class AddCassetteRequest
    {
        public string StudyId { get; set; }
    }
}
