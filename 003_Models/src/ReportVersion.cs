/*
 * Keeps a snapshot of a report's content, doctors and read/approve times as a separate stored
 * document. The copying constructor and Report.ConvertToReportVersion fill the same eleven fields.
 * A field that should be versioned must be added to both of them.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System;
using Utilities;
using static Utilities.Constants;

namespace Models
{
    public class ReportVersion : MongoObject
    {
        //Lưu tạm RP
        [BsonRepresentation(BsonType.ObjectId)]
        public string ReportId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string CaseStudyId { get; set; }
        public string MicrobodyDescribe { get; set; } //Mô tả vi thể
        public string Diagnose { get; set; } //Chẩn đoán
        public string Discuss { get; set; } //Bàn luận
        public string Recommendation { get; set; } //Đề nghị
        public string Consultation { get; set; } //Hội chẩn
        [BsonRepresentation(BsonType.ObjectId)]
        public string ReadDoctor { get; set; } //Bác sỹ đọc
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ReadTime { get; set; } //Thời gian đọc
        [BsonRepresentation(BsonType.ObjectId)]
        public string ApproveDoctor { get; set; } //Bác sỹ duyệt
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ApproveTime { get; set; } //Thời gian duyệt

        /// <summary>
        /// Leaves every field unset; this is the constructor used when a version is built with an
        /// object initializer, as Report.ConvertToReportVersion does.
        /// </summary>
        public ReportVersion()
        {
        }

        /// <summary>
        /// ReportId takes the report's Id. The version's own Id and the report's State and OldState
        /// are not copied. A null report throws NullReferenceException.
        /// </summary>
        public ReportVersion(Report report)
        {
            this.CaseStudyId = report.CaseStudyId;
            this.ReportId = report.Id;
            this.Consultation = report.Consultation;
            this.Diagnose = report.Diagnose;
            this.Discuss = report.Discuss;
            this.MicrobodyDescribe = report.MicrobodyDescribe;
            this.ReadDoctor = report.ReadDoctor;
            this.ReadTime = report.ReadTime;
            this.ApproveDoctor = report.ApproveDoctor;
            this.ApproveTime = report.ApproveTime;
            this.Recommendation = report.Recommendation;
        }
    }
}
