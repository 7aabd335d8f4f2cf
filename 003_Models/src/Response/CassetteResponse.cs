using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// A cassette with its slides, by id and code.
    /// </summary>
    public class CassetteResponse
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public List<CassetteSlideResponse> CassetteSlides { get; set; } = new List<CassetteSlideResponse>();
    }
}
