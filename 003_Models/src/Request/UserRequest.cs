using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using Models.ItemView;

namespace Models.Request
{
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
