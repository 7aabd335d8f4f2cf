/*
 * Declares login inputs whose username and password must each be non-blank and at most 50
 * characters long.
 */
using System.ComponentModel.DataAnnotations;
using Utilities;

namespace Models.Request
{
    public class LoginRequest
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only values with its own message, so an
        /// empty name never reaches the length check.
        /// </summary>
        [Required(ErrorMessage = "Tên đăng nhập không được để trống")]
        [MaxLength(50, ErrorMessage = "Tối đa 50 ký tự")]
        public string Username { get; set; }
        [Required(ErrorMessage = "Mật khẩu không được để trống")]
        [MaxLength(50, ErrorMessage = "Tối đa 50 ký tự")]
        public string Password { get; set; }
    }

    /// <summary>
    /// Keeps the same credential rules as LoginRequest and adds a required, non-blank ConnectionId.
    /// </summary>
    public class LoginSignalRequest
    {
        [Required(ErrorMessage = "Tên đăng nhập không được để trống")]
        [MaxLength(50, ErrorMessage = "Tối đa 50 ký tự")]
        public string Username { get; set; }
        [Required(ErrorMessage = "Mật khẩu không được để trống")]
        [MaxLength(50, ErrorMessage = "Tối đa 50 ký tự")]
        public string Password { get; set; }
        [Required]
        public string ConnectionId { get; set; }
    }
}
