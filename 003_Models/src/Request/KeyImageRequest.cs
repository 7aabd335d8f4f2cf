/*
 * Describes a key image cut from a slide: a title, the slide id and image path, a region given by
 * x, y, w and h, the screen rectangle it was taken from, a note, annotation data as base64 text,
 * and creator details.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace Models.Request
{
    public class KeyImageRequest
    {
        public string Title { get; set; }

        /// <summary>
        /// A null SlideId passes; a given one must be exactly 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string SlideId { get; set; }

        public string ImagePath { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int w { get; set; }
        public int h { get; set; }
        public int ScreenX { get; set; }
        public int ScreenY { get; set; }

        public int ScreenW { get; set; }

        public int ScreenH { get; set; }
        public string Note { get; set; }

        public string AnnotationBase64 { get; set; }

        public string Username { get; set; }

        public string CreatorId { get; set; }

        public string CreatorName { get; set; }
    }
}
