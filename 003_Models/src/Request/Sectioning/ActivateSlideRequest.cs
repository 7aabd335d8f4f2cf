namespace Models.Request.Sectioning
{
    /// <summary>
    /// A slide code scanned for a cassette being sectioned.
    /// </summary>
    public class ActivateSlideRequest
    {
        public string CassetteId { get; set; }
        public string CassetteSlideCode { get; set; }
    }
}
