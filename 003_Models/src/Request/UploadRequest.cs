/*
 * Wraps an uploaded file, either alone or with key image details: title, case study id, marker
 * type, uploader and note.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace Models.Request
{
    public class UploadRequest
    {
        /// <summary>
        /// IFormFile is bound from multipart form data, not from a JSON body.
        /// </summary>
        public IFormFile FormFile { get; set; }
    }

    public class UploadKeyImageRequest
    {
        public IFormFile FormFile { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// A null id passes; a given one must be 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string CaseStudyId { get; set; }

        public string MarkerType { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Note { get; set; }
    }
}
