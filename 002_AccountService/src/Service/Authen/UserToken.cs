using System.Collections.Generic;

namespace Service.Authen
{
    /// <summary>
    /// What a sign-in returns: the JWT (Value) and who it belongs to.
    /// </summary>
    public class UserToken
    {
        public string Value { get; set; }
        public string FullName { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public List<string> UserTypes { get; set; }
    }
}
