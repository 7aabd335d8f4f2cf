/*
 * Carries system-wide settings: report and labeling feature flags, print restrictions, image and
 * share options, HIS connection flags and URLs, and defaults for grossing, tissue processing,
 * embedding, staining, send-out, decalcification, storage, cell blocking and frozen section steps.
 * The initializers give these defaults only when a property is absent from the incoming data.
 */
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class SystemConfigRequest
    {
        public bool UseExtendReportFields { get; set; }
        public bool SupportLabelingModule { get; set; }
        public bool OnlyPrintWithApproved { get; set; }

        public bool OnlyPrintWithInterpreted { get; set; }

        [Required]
        public LabelingMode LabelingMode { get; set; }

        public bool AddImage { get; set; }
        public string ImageName { get; set; }
        public bool GenLinkShare { get; set; }
        /// <summary>
        /// TimeShare has no initializer, so it is 0 when omitted.
        /// </summary>
        public int TimeShare { get; set; }

        public bool IsConnectHis { get; set; }

        public bool IsSendShareLinkToHis { get; set; }

        public bool IsSendFileResultLinkToHis { get; set; }

        public bool IsUpdateServiceStateToHis { get; set; }

        /// <summary>
        /// Both URLs are plain strings and get no format check here.
        /// </summary>
        public string UrlSendResultToHis { get; set; }

        public string UrlUpdateServiceStateToHis { get; set; }

        public string GeneralConfigAccessionObrcodeSubFixName { get; set; } = "DPS";

        public int GrossingCameraTimer { get; set; } = 3;
        
        public bool GrossingCameraTimerSound { get; set; } = true;

        /// <summary>
        /// This is a byte, so it can only hold 0 to 255.
        /// </summary>
        public byte GrossingBoxStorageNumber { get; set; } = 40;
        
        public int TissueProcessingCassetteNumber { get; set; } = 12;

        /// <summary>
        /// Countdowns are in whole seconds: 57600 / 3600 = 16, which matches the note.
        /// </summary>
        public int TissueProcessingModeCountdownFirst { get; set; } = 57600; // 16h

        public int TissueProcessingModeCountdownSecond { get; set; } = 54000;

        public int TissueProcessingModeCountdownThird { get; set; } = 61200; // 17h

        public bool TissueProcessingSound { get; set; } = true;
        
        public int EmbeddingCassettesNumber { get; set; } = 12;

        public int EmbeddingModeCountdown { get; set; } = 300;

        public int StainingMaxSlideNumber { get; set; } = 20;
        
        public int SendOutTrayNumber { get; set; } = 200;

        public int SendOutSlidesTrayNum { get; set; } = 20;

        /// <summary>
        /// Also in seconds: 7200 / 3600 = 2 and 345600 / 86400 = 4.
        /// </summary>
        public int DecalcificationCountdownSmall { get; set; } = 7200; //(2 tiếng)

        public int DecalcificationCountdownBig { get; set; } = 345600; //(4 ngày)

        /// <summary>
        /// Apart from the byte above, none of these counts or times carries a range check, so zero
        /// or negative values pass.
        /// </summary>
        public int StorageWaitingTime { get; set; } = 2;

        public int SpecimenStorageTime { get; set; } = 30;

        public int CassetteStorageTime { get; set; } = 10;

        public int SlideStorageTime { get; set; } = 10;

        public int CellBlockingCameraTimer { get; set; } = 3;

        public int FrozenSectionTimerSet { get; set; } = 600;
        
        public bool FrozenSectionSound { get; set; } = true;
    }
}
