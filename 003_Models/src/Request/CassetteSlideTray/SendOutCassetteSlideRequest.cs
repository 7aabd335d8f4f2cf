namespace Models.Request.CassetteSlideTray
{
    /// <summary>
    /// Sends out the slides of a case study's tray.
    /// </summary>
    public class SendOutCassetteSlideRequest
    {
        public string studyId { get; set; }
    }
}
