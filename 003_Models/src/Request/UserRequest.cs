using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Models.ItemView;

namespace Models.Request
{
    /// <summary>
    /// A user's account fields; Password is only used when the account is registered.
    /// </summary>
    public class UserRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
    }

    /// <summary>
    /// Adds HisCode to UserRequest fields.
    /// </summary>
    public class UpdateUserRequest : UserRequest
    {
        public string HisCode { get; set; }
    }

    /// <summary>
    /// Username may not contain whitespace; Required rejects empty.
    /// </summary>
    public class UsernameRequest
    {
        [Required]
        [RegularExpression("^\\S*$")]
        public string Username { get; set; }
    }
}
