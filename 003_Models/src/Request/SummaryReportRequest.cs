/*
 * Extends UpdateReportRequest with an id, reading doctor, state and dirty flag; nullable
 * annotations are disabled.
 */
#nullable disable

namespace Models.Request
{
    public class SummaryReportRequest : UpdateReportRequest
    {
        public string Id { get; set; }
        /// <summary>
        /// This length rule applies to ReadDoctor, not Id: a non-null value must be exactly 24
        /// characters, while null passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string ReadDoctor { get; set; }
        public int State { get; set; }
        public bool IsDirty { get; set; }
    }
}
