/*
 * Names a file and its user, and both must be non-null and non-blank.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class RequestFileIsDeleted
    {
        [Required]
        public string UserId { get; set; }

        [Required]
        public string FileName { get; set; }
    }
}
