namespace Models
{
    /// <summary>
    /// A code the upload tool signs in with.
    /// </summary>
    public class UploadToolCode : MongoObject
    {
        public string Code { get; set; }
    }
}
