namespace Utilities
{
    /// <summary>
    /// Cassette statuses the slide tray checks name; a cassette past ARRANGED (its slides placed on
    /// a tray) can no longer be put on one.
    /// </summary>
    public static class CassetteStatus
    {
        public const Constants.CASESTUDY_STATUS ARRANGED = Constants.CASESTUDY_STATUS.ON_TRAY;
    }
}
