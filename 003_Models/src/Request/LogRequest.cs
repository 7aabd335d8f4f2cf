/*
 * Filters a log query by an optional time range, type, group and user, and pages the results with
 * Take and Skip.
 */
using System;
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class LogRequest
    {
        /// <summary>
        /// From and To are nullable, so either bound can be left open.
        /// </summary>
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public LogType? Type { get; set; }

        /// <summary>
        /// A null id passes; a given one must be 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string GroupId { get; set; }

        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string UserId { get; set; }

        [Required]
        public int Take { get; set; }

        [Required]
        public int Skip { get; set; }
    }
}
