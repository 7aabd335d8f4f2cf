namespace Models.ItemView
{
    /// <summary>
    /// State and Using of the latest report of a case study.
    /// </summary>
    public class CaseStudyDiscardReport
    {
        public int State { get; set; }
        public string Using { get; set; }
    }
}
