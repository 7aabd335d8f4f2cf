/*
 * Carries an uploaded form file and a slide id that, when given, must be exactly 24 characters.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace Models.Request
{
    public class UploadAnnotationRequest
    {
        public IFormFile FormFile { get; set; }
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string SlideId { get; set; }
    }
}
