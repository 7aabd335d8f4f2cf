namespace Models.Request
{
    /// <summary>
    /// Copies a slide into another case. All three fields are unvalidated strings.
    /// </summary>
    public class RequestAddSlideToCaseStudy
    {
        public string casestudyId { get; set; }
        public string slideId { get; set; }//slide sẽ được copy sang hồ sơ khác
        public string requestTypeId { get; set; }
    }
}
