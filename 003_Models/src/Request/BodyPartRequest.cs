/*
 * Carries a body part's code and name, both required and non-blank, plus a disable flag and a
 * description.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class BodyPartRequest
    {     
        [Required]
        public string Code { get; set; }
        [Required]
        public string Name { get; set; }     
        public bool Disable { get; set; }
        public string Description { get; set; }
    }
}
