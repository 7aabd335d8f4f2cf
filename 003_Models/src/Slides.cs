/*
 * Stores one slide image file attached to a case study. It holds who added the slide, the staining
 * method, the file, thumbnail and label paths, image size and resolution, the vendor, state values
 * and the fields used for AI processing. It is a plain data holder with no methods. The user, case
 * study, key image and system code ids are stored as ObjectId.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using Utilities;
using static Utilities.Constants;

namespace Models
{
    public class Slides : MongoObject
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string UserId { get; set; }//Thằng add slide
        public string MarkerType { get; set; } //Phương pháp nhuộm
        public string MarkerTypeName { get; set; }
        public string SlideCode { get; set; } //Mã tiêu bản
        public string Description { get; set; } //Mô tả nhuộm
        [BsonRepresentation(BsonType.ObjectId)]
        public string CaseStudyId { get; set; }
        public string FilePath { get; set; }
        public string ImagePath { get; set; } //thumbanil
        public DateTime CreateTime { get; set; }
        public string LabelPath { get; set; }
        public string LabelThumbnailPath { get; set; }
        /// <summary>
        /// Not initialized, so KeyImageIds is null on a new Slides until it is assigned; code that
        /// adds key images must create the list first.
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> KeyImageIds { get; set; }
        public bool IsMotic { get; set; }
        public string FileName { get; set; }
        public string TempFileName { get; set; } //tên file đã bj đổi khi mapping
        public long FileSize { get; set; }
        /// <summary>
        /// Width, Height, XRes, YRes and MaxMagnification are nullable and stay null until they are
        /// set.
        /// </summary>
        public int? Width { get; set; }
        public int? Height { get; set; }
        public float? XRes { get; set; }
        public float? YRes { get; set; }
        public string Vendor { get; set; }
        public int State { get; set; }
        public float? MaxMagnification { get; set; }
        public int IsRead { get; set; }
        public int? MachineType { get; set; }
        /// <summary>
        /// Dùng thư mục đính kèm trên Watch folder để xác định ca bệnh của thằng slide.
        /// </summary>
        public string FileDirectory { get; set; }
        public bool IsAutoUpload { get; set; } = false;
        public string FileType { get; set; }
        public bool Labelable { get; set; }


        // Them cac bien du lieu cho AI
        [BsonRepresentation(BsonType.ObjectId)]
        public string SystemCodeId { get; set; }
        public string SystemCode { get; set; }
        public string DevicePath { get; set; }
        public string TaskId { get; set; }
        public string TaskStatus { get; set; }
        public string AIResult { get; set; }
        public AIStatus? RunAIStatus { get; set; }

        /// <summary>
        /// Starts as an empty list, unlike KeyImageIds, so callers can add part numbers directly.
        /// </summary>
        public List<int> CompletedPart { get; set; } = new List<int>();
        public LabelStatus LabelStatus { get; set; }
    }
}
