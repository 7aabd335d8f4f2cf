/*
 * Carries a required, non-blank file name plus a timestamp string, an integer Times value and a
 * user id.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class RequestAddNewFile
    {
        [Required]
        public string FileName { get; set; }
        public string TimeStamp { get; set; }
        public int Times { get; set; }
        public string UserId { get; set; }
    }
}
