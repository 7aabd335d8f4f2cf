/*
 * Holds patient details: code, name, sex and birth year are marked required, and the rest are
 * optional, including the insurance number and its validity dates.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class PatientRequest
    {
        [Required]
        public string PatientCode { get; set; }

        [Required]
        public string PatientsName { get; set; }

        /// <summary>
        /// Sex is free text here, while RequestAddCaseStudyOBRForHis uses a nullable byte.
        /// </summary>
        [Required]
        public string PatientsSex { get; set; }

        [Required]
        public int YOB { get; set; }

        public string CMND { get; set; }

        public string PhoneNo { get; set; }

        public string Email { get; set; }

        public string Address { get; set; }

        public string Faculty { get; set; }

        public string Room { get; set; }

        public string SickBed { get; set; }

        public string PatientType { get; set; }

        public string BHYT { get; set; }

        /// <summary>
        /// Both insurance dates are nullable and can be set independently.
        /// </summary>
        public DateTime? ValidDateBHYT { get; set; }

        public DateTime? ExpireDateBHYT { get; set; }
    }
}
