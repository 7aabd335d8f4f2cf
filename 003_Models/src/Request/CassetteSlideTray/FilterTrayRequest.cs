using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request.CassetteSlideTray
{
    /// <summary>
    /// Paged slide tray query by technique and tray status.
    /// </summary>
    public class FilterTrayRequest
    {
        public PathologyTechnique? PathologyTechnique { get; set; }
        public List<TRAY_STATUS> trayStatus { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
