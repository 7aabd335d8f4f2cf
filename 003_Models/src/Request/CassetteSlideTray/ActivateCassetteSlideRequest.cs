namespace Models.Request.CassetteSlideTray
{
    /// <summary>
    /// A scanned slide code, with the user who scanned it.
    /// </summary>
    public class ActivateCassetteSlideRequest
    {
        public string CassetteSlideCode { get; set; }
        public string currentUserId { get; set; }
        public string currentUserFullname { get; set; }
    }
}
