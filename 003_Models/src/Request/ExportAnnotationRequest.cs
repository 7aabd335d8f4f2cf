/*
 * Carries a single slide id, with no validation attribute on it.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class ExportAnnotationRequest
    {
        public string SlideId { get; set; }
    }
}
