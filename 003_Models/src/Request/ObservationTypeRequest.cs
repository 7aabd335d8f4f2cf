/*
 * Carries the editable fields of an observation type as a client sends them. It holds no id of the
 * type itself.
 */
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request
{
    /// <summary>
    /// The editable definition of an observation type, with the group it goes into.
    /// </summary>
    public class ObservationTypeRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string CodeOT { get; set; }
        public string CodeSystemName { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a request may give one, both or neither.
        /// </summary>
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public DataType DataType { get; set; }
        public string Unit { get; set; }
        public List<ControlSource> DataSource { get; set; }
        public List<CodeOtherSystem> ListCodeOtherSystem { get; set; }
        public bool IsDisabled { get; set; }
        public string OTGroupId { get; set; }
    }
}
