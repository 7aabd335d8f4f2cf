using System;
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    /// <summary>
    /// Empty type with only a default constructor.
    /// </summary>
    public class CaseStudyForHisRequest
    {
        public CaseStudyForHisRequest()
        {
        }
    }

    //dữ liệu truyền qua từ his để thêm hồ sơ mới vào hệ thống
    public class RequestAddCaseStudyForHis
    {
        /// <summary>
        /// Every field is optional and none is validated, so callers must handle missing values.
        /// </summary>
        public string Id { get; set; }
        public string PatientId { get; set; } // mã bệnh nhân his
        public string PatientName { get; set; } // tên bệnh nhân his
        public string PatientCode { get; set; } // mã bệnh
        public int? PatientYOB { get; set; } // năm sinh
        public string PatientAddress { get; set; } // địa chỉ
        /// <summary>
        /// Any value other than 1, including null, is read as female.
        /// </summary>
        public byte? PatientSex { get; set; } // giới tính 1: nam, khác: nữ
        public string BHYT { get; set; } // số thẻ bảo hiểm
        /// <summary>
        /// Insurance dates are nullable when the patient has no coverage data.
        /// </summary>
        public DateTime? ValidDateBHYT { get; set; } // hạn từ ngày
        public DateTime? ExpireDateBHYT { get; set; } // hạn đến ngày
        public string PatientType { get; set; } // đối tượng
        public string Bed { get; set; } // giường
        public string Room { get; set; } // phòng khoa
        public string Faculty { get; set; } // khoa
        public DateTime? CreateTime { get; set; } // ngày tạo
        /// <summary>
        /// Identifies the calling system, so the origin of the request can be traced.
        /// </summary>
        public string SystemCode { get; set; } // hệ thống tạo yêu cầu
        public string ClinicalDiagnosis { get; set; } // chẩn đoán lâm sàng
        public string SourceHospital { get; set; } // hospital source
        public string ModalityCode { get; set; } // phòng xét nghiệm
        public string ModalityName { get; set; } // phòng xét nghiệm
        public DateTime? ModalityTime { get; set; }// thời gian xét nghiệm
    }
}
