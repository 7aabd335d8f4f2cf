/*
 * TemplateCustomRequest holds a template's name, code and five text sections, and TemplateRequest
 * adds placement in a tree through HasChild, ParentId and IsFirstChild. UpdateTemplatesRequest
 * carries a list of TemplateItem entries.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.ItemView;

namespace Models.Request
{
    public class TemplateRequest : TemplateCustomRequest
    {
        public bool HasChild { get; set; }

        /// <summary>
        /// A null ParentId passes; a given one must be exactly 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string ParentId { get; set; }
        public bool IsFirstChild { get; set; }
    }

    public class TemplateCustomRequest
    {
        public string TemplateName { get; set; }
        public string Code { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }
    }

    public class UpdateTemplatesRequest
    {
        public List<TemplateItem> JsonData { get; set; }
    }
}
