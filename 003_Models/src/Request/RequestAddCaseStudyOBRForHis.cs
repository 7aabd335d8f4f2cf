/*
 * Flattens a case study and its patient into one record: patient identity and demographics,
 * insurance number and validity dates, ward placement, creation time, diagnosis, source hospital
 * and modality details. No field carries validation, and most value fields are nullable so that
 * absent data stays null.
 */
using System;

namespace Models.Request
{
    public class RequestAddCaseStudyOBRForHis
    {
        public string Id { get; set; }

        public string PatientId { get; set; }

        public string PatientName { get; set; }

        public string PatientCode { get; set; }

        /// <summary>
        /// Birth year is nullable, so a missing year stays null instead of becoming 0.
        /// </summary>
        public int? PatientYOB { get; set; }

        public string PatientAddress { get; set; }

        /// <summary>
        /// Sex is a nullable byte here, unlike the string used in PatientRequest.
        /// </summary>
        public byte? PatientSex { get; set; }

        public string BHYT { get; set; }

        public DateTime? ValidDateBHYT { get; set; }

        public DateTime? ExpireDateBHYT { get; set; }

        public string PatientType { get; set; }

        public string Bed { get; set; }

        public string Room { get; set; }

        public string Faculty { get; set; }

        public DateTime? CreateTime { get; set; }

        public string SystemCode { get; set; }

        public string ClinicalDiagnosis { get; set; }

        public string SourceHospital { get; set; }

        public string ModalityCode { get; set; }

        public string ModalityName { get; set; }

        public DateTime? ModalityTime { get; set; }
    }
}
