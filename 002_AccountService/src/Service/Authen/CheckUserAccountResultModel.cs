namespace Service.Authen
{
    /// <summary>
    /// The JSON answer of the directory's CheckUserAccount: code 0 on success, then id is the
    /// account id RSA-encrypted for PrivateKeyXML.
    /// </summary>
    public class CheckUserAccountResultModel
    {
        public int code { get; set; }
        public string message { get; set; }
        public string id { get; set; }
    }
}
