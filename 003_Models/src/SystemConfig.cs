using static Utilities.Constants;

namespace Models
{
    /// <summary>
    /// System settings; the first stored document is the one in force.
    /// </summary>
    public class SystemConfig : MongoObject
    {
        public bool UseExtendReportFields { get; set; }
        public bool SupportLabelingModule { get; set; }
        public bool OnlyPrintWithApproved { get; set; }
        public bool OnlyPrintWithInterpreted { get; set; }
        public LabelingMode LabelingMode { get; set; }

        public bool AddImage { get; set; }
        public string ImageName { get; set; }
        public bool GenLinkShare { get; set; }
        /// <summary>
        /// Hours a share link lasts; -1 for no end.
        /// </summary>
        public int TimeShare { get; set; }

        public bool IsConnectHis { get; set; }
        public bool IsSendShareLinkToHis { get; set; }
        public bool IsSendFileResultLinkToHis { get; set; }
        public bool IsUpdateServiceStateToHis { get; set; }
        public string UrlSendResultToHis { get; set; }
        public string UrlUpdateServiceStateToHis { get; set; }

        /// <summary>
        /// Suffix added to OBR codes at accession; "DPS" is used when unset.
        /// </summary>
        public string GeneralConfigAccessionObrcodeSubFixName { get; set; }
        public int GrossingCameraTimer { get; set; } = 3;
        public bool GrossingCameraTimerSound { get; set; } = true;
        public byte GrossingBoxStorageNumber { get; set; } = 40;
        public int SendOutSlidesTrayNum { get; set; } = 20;
    }
}
