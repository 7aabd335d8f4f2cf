/*
 * Pairs a required slide id with the annotation list held as one string.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class RequestAnnotation
    {
        [Required]
        public string slideId { get; set; }
        public string listAnnotation { get; set; }
    }
}
