/*
 * Carries one required code string; an empty string fails Required.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class UploadToolCodeRequest
    {
        [Required] public string Code { get; set; }
    }
}
