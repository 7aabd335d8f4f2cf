/*
 * Carries form answers for a case study: each ObservationFormRequest names an OT id and fills
 * whichever typed value slot fits, and SaveFormRequest bundles those answers with the case study
 * id. ObservationRequest has no members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class ObservationRequest
    {
    }

    public class ObservationFormRequest
    {
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string OTId { get; set; }

        /// <summary>
        /// Every value slot is nullable, so kinds that are not used stay null rather than becoming
        /// false or zero.
        /// </summary>
        public string ValueString { get; set; }
        public bool? ValueBoolean { get; set; }
        public float? ValueNumber { get; set; }
        public DateTime? ValueTime { get; set; }
        public DateTime? ValueDateTime { get; set; }
        public List<string> ValueSelections { get; set; }
    }

    public class SaveFormRequest
    {
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string CasestudyId { get; set; }

        /// <summary>
        /// A null list fails validation; an empty list passes.
        /// </summary>
        [Required] public List<ObservationFormRequest> Observations { get; set; }
    }
}
