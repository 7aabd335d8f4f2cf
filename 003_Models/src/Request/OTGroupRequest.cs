/*
 * Defines an OT group with a name, a code, a single-or-multiple-choice flag and an optional
 * description.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class OTGroupRequest
    {
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Required rejects an empty code, and the pattern then allows only letters, digits and the
        /// listed symbols, with no spaces.
        /// </summary>
        [Required]
        [RegularExpression(@"^[a-zA-Z0-9@#%&$',.-]+$", ErrorMessage = "Mã không được chứa dấu cách hoặc có dấu")]
        public string Code { get; set; }

        [Required]
        public bool SingleOrMultichoice { get; set; }

        public string Description { get; set; }
    }
}
