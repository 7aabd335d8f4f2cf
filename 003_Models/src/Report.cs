using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System;
using static Utilities.Constants;

namespace Models
{
    public class Report : MongoObject
    {

        [BsonRepresentation(BsonType.ObjectId)]
        public string CaseStudyId { get; set; }

        public string MicrobodyDescribe { get; set; } //Mô tả vi thể
        public string Diagnose { get; set; } //Chẩn đoán
        public string Discuss { get; set; } //Bàn luận
        public string Recommendation { get; set; } //Đề nghị
        public string Consultation { get; set; } //Hội chẩn
        [BsonRepresentation(BsonType.ObjectId)]
        public string ReadDoctor { get; set; } //Bác sỹ đọc
        /// <summary>
        /// Both doctor times are stored as UTC and returned as local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ReadTime { get; set; } //Thời gian đọc
        [BsonRepresentation(BsonType.ObjectId)]
        public string ApproveDoctor { get; set; } //Bác sỹ duyệt
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ApproveTime { get; set; } //Thời gian duyệt
        public int OldState { get; set; }
        public int State { get; set; }

        public string Using { get; set; } //sử dụng AutoCloseWeb để trả về danh sách bản ghi(start) | hoặc là đổi code update trạng thái nếu có cùng 1 bản ghi khi trả ra

        public bool UnSaved { get; set; }

        /// <summary>
        /// States 1 to 4 have their own labels; 0 and any other value fall back to Đã chụp.
        /// </summary>
        public string GetStringState()
        {
            switch (State)
            {
                case (int)ReportState.Reading:
                    return "Đang đọc";

                case (int)ReportState.Reported:
                    return "Chờ duyệt";

                case (int)ReportState.Approving:
                    return "Đang duyệt";

                case (int)ReportState.Approved:
                    return "Đã duyệt";

                default:
                    return "Đã chụp";
            }
        }

        /// <summary>
        /// Copies content and doctor fields and puts this Id into ReportId; State, OldState, Using
        /// and UnSaved are not carried over. Keep in step with the ReportVersion(Report)
        /// constructor.
        /// </summary>
        public ReportVersion ConvertToReportVersion()
        {
            return new ReportVersion
            {
                ReportId = this.Id,
                CaseStudyId = this.CaseStudyId,
                MicrobodyDescribe = this.MicrobodyDescribe,
                Diagnose = this.Diagnose,
                Discuss = this.Discuss,
                Recommendation = this.Recommendation,
                Consultation = this.Consultation,
                ReadDoctor = this.ReadDoctor,
                ReadTime = this.ReadTime,
                ApproveDoctor = this.ApproveDoctor,
                ApproveTime = this.ApproveTime,
            };
        }
    }
}
