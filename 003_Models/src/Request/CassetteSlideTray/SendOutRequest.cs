namespace Models.Request.CassetteSlideTray
{
    /// <summary>
    /// One scanned value, a slide code.
    /// </summary>
    public class SendOutRequest
    {
        public string Data { get; set; }
    }
}
