/*
 * Defines a mark type with a required name, code and description.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class MarkTypeRequest
    {
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Code takes only ASCII letters, digits and @#%&amp;$',.- with no spaces: "AB-12" passes
        /// and "AB 12" fails.
        /// </summary>
        [Required]
        [RegularExpression("^[a-zA-Z0-9@#%&$',.-]+$", ErrorMessage = "Mã không được chứa dấu cách hoặc có dấu")]
        public string Code { get; set; }

        [Required]
        public string Describe { get; set; }
    }
}
