namespace Models.Request.Grossing
{
    /// <summary>
    /// A cassette code of a case study in grossing.
    /// </summary>
    public class ActivateCassetteRequest
    {
        public string StudyId { get; set; }
        public string CassetteCode { get; set; }
    }
}
