/*
 * Defines a reusable pap smear template: a required name and code, optional text sections, and
 * answers grouped by OT group, each group holding pairs of OT id and nullable boolean.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Models.ItemView;

namespace Models.Request
{
    public class PapSmearTemplateRequest
    {
        [Required]
        public string Name { get; set; }
        [Required]
        public string Code { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Conclusion { get; set; }
        public string Recommendation { get; set; }
        [Required]
        public List<PapSmearOTGroupRequest> PapSmearOTGroupRequests { get; set; }
    }

    public class PapSmearOTGroupRequest
    {
        [Required]
        public string OTGroupId { get; set; }
        [Required]
        public List<OTTemplateRequest> OTTemplateRequests { get; set; }
    }

    public class OTTemplateRequest
    {
        /// <summary>
        /// A null OTId passes; a given one must be 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string OTId { get; set; }
        public bool? ValueBoolean { get; set; }
    }
}
