/*
 * Flattens a report, its case study and its patient into one object of display-ready strings for
 * filling print templates. The three-argument constructor does all the work. It copies text fields
 * unchanged and passes the state, request type and patient type codes through ModelUtilities. It
 * formats dates with DateFormat.FORMAT_ddMMyyyy and writes the sex as a label. The parameterless
 * constructor leaves every property unset, so callers can fill the properties themselves.
 */
using System;
using static Utilities.Constants;
using Utilities;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class PrintReportItem
    {
        public PrintReportItem() { }
        /// <summary>
        /// All three arguments must be non-null; a null argument throws NullReferenceException at
        /// its first use.
        /// </summary>
        public PrintReportItem(CaseStudy caseStudy, Patient patient, ReportItem report)
        {
            this.ReportId = report.Id;
            this.ApproveDoctor = report.ApproveDoctor;
            this.ReadDoctor = report.ReadDoctor;
            this.MicrobodyDescribe = report.MicrobodyDescribe;
            this.Diagnose = report.Diagnose;
            this.Discuss = report.Discuss;
            this.Recommendation = report.Recommendation;
            this.Consultation = report.Consultation;
            // State holds whatever string ModelUtilities.ReportState returns for the report's
            // state, not the raw value.
            this.State = ModelUtilities.ReportState(report.State);
            this.ReadTime = report.ReadTime;
            this.ApproveTime = report.ApproveTime;

            this.SourceHospital = caseStudy.SourceHospital;
            this.BodyPart = caseStudy.BodyPart;
            this.ClinicalDiagnosis = caseStudy.ClinicalDiagnosis;
            this.RequestType = ModelUtilities.RequestType(caseStudy.RequestType);
            this.Description = caseStudy.Description;
            // Falls back to CreatedDate only when CreatedTime is null. For example, if CreatedTime
            // is null and CreatedDate is set, CreatedDate is formatted. If CreatedTime is set, it
            // is used even when CreatedDate differs.
            this.CreatedTime = caseStudy.CreatedTime == null ? String.Format(DateFormat.FORMAT_ddMMyyyy, caseStudy.CreatedDate) : String.Format(DateFormat.FORMAT_ddMMyyyy, caseStudy.CreatedTime);
            // An optional date becomes an empty string when it is null, so the template prints a
            // blank instead of formatting a missing value. ModalityTime and both insurance dates
            // follow the same rule.
            this.SpecimensDate = caseStudy.SpecimensDate == null ? "" : String.Format(DateFormat.FORMAT_ddMMyyyy, caseStudy.SpecimensDate);
            this.ModalityCode = caseStudy.ModalityCode;
            this.ModalityTime = caseStudy.ModalityTime == null ? "" : String.Format(DateFormat.FORMAT_ddMMyyyy, caseStudy.ModalityTime);
            this.ModalityName = caseStudy.ModalityName;
            this.Technician = caseStudy.Technician;
            this.SpecimensCode = caseStudy.SpecimensCode;
            this.VisitCode = caseStudy.VisitCode;

            this.PatientCode = patient.PatientCode;
            this.PatientsName = patient.PatientsName;
            // Same rule as Patient.GetStringSex: only "1" gives "Nam", and anything else, null
            // included, gives "Nữ". Equals is called on the literal, so a null sex does not throw.
            this.PatientsSex = "1".Equals(patient.PatientsSex) ? "Nam" : "Nữ";
            this.YOB = patient.YOB;
            this.CMND = patient.CMND;
            this.PhoneNo = patient.PhoneNo;
            this.Email = patient.Email;
            this.Address = patient.Address;
            this.Faculty = patient.Faculty;
            this.Room = patient.Room;
            this.SickBed = patient.SickBed;
            this.PatientType = ModelUtilities.PatientType(patient.PatientType);
            this.BHYT = patient.BHYT;
            this.ValidDateBHYT = patient.ValidDateBHYT == null ? "" : String.Format(DateFormat.FORMAT_ddMMyyyy, patient.ValidDateBHYT);
            this.ExpireDateBHYT = patient.ExpireDateBHYT == null ? "" : String.Format(DateFormat.FORMAT_ddMMyyyy, patient.ExpireDateBHYT);

        }
        /// <summary>
        /// Every property except YOB is a string, so the values are already formatted for printing.
        /// </summary>
        public string ReportId { get; set; }
        public string MicrobodyDescribe { get; set; } //Mô tả vi thể
        public string Diagnose { get; set; } //Chẩn đoán
        public string Discuss { get; set; } //Bàn luận
        public string Recommendation { get; set; } //Đề nghị
        public string Consultation { get; set; } //Hội chẩn
        public string ReadDoctor { get; set; } //Bác sỹ đọc
        public string ApproveDoctor { get; set; } //Bác sỹ duyệt
        public string ReadTime { get; set; } //Thời gian đọc
        public string ApproveTime { get; set; } //Thời gian duyệt
        public string State { get; set; } 
        


        //Thông tin từ ca bệnh
        public string SourceHospital { get; set; }
        public string BodyPart { get; set; }
        public string ClinicalDiagnosis { get; set; }
        public string RequestType { get; set; }
        public string Description { get; set; }
        public string CreatedTime { get; set; }
        public string SpecimensDate { get; set; }
        public string ModalityCode { get; set; }
        public string ModalityName { get; set; }
        public string ModalityTime { get; set; }
        public string Technician { get; set; }
        public string SpecimensCode { get; set; }
        public string VisitCode { get; set; }
        //Thông tin bệnh nhân
        public string PatientCode { get; set; }
        public string PatientsName { get; set; }
        public string PatientsSex { get; set; }
        public int YOB { get; set; }
        public string CMND { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string Faculty { get; set; }
        public string Room { get; set; }
        public string SickBed { get; set; }
        public string PatientType { get; set; }
        //Bảo hiểm y tế
        public string BHYT { get; set; }
        public string ValidDateBHYT { get; set; }
        public string ExpireDateBHYT { get; set; }
    }
}
