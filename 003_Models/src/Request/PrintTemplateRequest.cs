/*
 * Covers three print inputs: picking a template for a report with chosen key images, saving a
 * named template with its priority and content, and sending rendered HTML for a report to be kept
 * as a PDF.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class PrintGetTemplateRequest
    {
        /// <summary>
        /// A null id passes; a given one must be exactly 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string ReportId { get; set; }

        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string TemplateId { get; set; }

        public List<string> KeyImages { get; set; }
    }

    public class PrintTemplateRequest
    {
        [Required]
        public string TemplateName { get; set; }

        [Required]
        public int Priority { get; set; }

        [Required]
        public string Content { get; set; }
    }

    public class RequestSavePDF
    {
        /// <summary>
        /// Unlike PrintGetTemplateRequest, this ReportId is required but has no length check.
        /// </summary>
        [Required]
        public string ReportId { get; set; }

        [Required]
        public string Html { get; set; }
    }
}
