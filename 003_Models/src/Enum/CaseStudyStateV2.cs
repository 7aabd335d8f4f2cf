namespace Models.Enum
{
    /// <summary>
    /// Case study states as the HIS order flow sees them; an order can be cancelled up to
    /// PUBLISHED, and a cancelled case that is ordered again starts over as NEW.
    /// </summary>
    public enum CaseStudyStateV2
    {
        CANCEL = -1,
        NEW = 0,
        PUBLISHED = 1
    }
}
