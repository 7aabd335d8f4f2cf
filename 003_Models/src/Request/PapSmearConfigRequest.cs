/*
 * Configures pap smear handling: text fields, a grouping flag, settings for each OT group, body
 * part ids and cell types. SeverityRequest ties an operator and colours to a set of OT ids.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class PapSmearConfigRequest
    {
        public List<TextField> TextFields { get; set; }      
        public bool UseGroup { get; set; } 
        [Required]
        public List<OTGroupConfigRequest> OTGroupConfigs { get; set; } = new List<OTGroupConfigRequest>();
        /// <summary>
        /// BodyPartIds and CellTypes also start empty rather than null when they are omitted.
        /// </summary>
        public List<string> BodyPartIds { get; set; } = new List<string>();
        public List<CellType> CellTypes { get; set; } = new List<CellType>();
    }

    public class SeverityRequest
    {
        /// <summary>
        /// A null Id passes; a given one must be exactly 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string Id { get; set; }
        [Required] public string Name { get; set; }
        public List<string> OTIds { get; set; }
        [Required] public Operator Operator { get; set; }
        [Required] public string ColorBg { get; set; }
        [Required] public string ColorText { get; set; }
        public string Text { get; set; }
    }

    public class OTGroupConfigRequest
    {
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string OTId { get; set; }
        [Required] public string Direction { get; set; }
        /// <summary>
        /// This CellType is a plain string and is separate from the CellType class below.
        /// </summary>
        public string CellType { get; set; }
    }

    public class CellType
    {
        [Required]
        public string Id { get; set; }
        [Required]
        public string Name { get; set; }
    }
}
