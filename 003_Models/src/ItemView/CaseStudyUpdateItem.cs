namespace Models.ItemView
{
    /// <summary>
    /// A case study with its patient.
    /// </summary>
    public class CaseStudyUpdateItem
    {
        public CaseStudy CaseStudy { get; set; }
        public Patient Patient { get; set; }
    }
}
