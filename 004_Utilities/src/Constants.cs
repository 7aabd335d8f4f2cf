using System.Collections.Generic;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// Shared constants; the string values are database config keys and must match the stored keys
    /// exactly.
    /// </summary>
    public class Constants
    {
        public const string OBJECT_ID_EMPTY = "000000000000000000000000";
        /// <summary>
        /// These values are stored as the Type of a grid layout document, so changing a number
        /// detaches existing layouts from their grid.
        /// </summary>
        public enum GridType
        {
            ReceiveSlide = 1,
            CaseStudy = 2,
            MainHistoPathology = 3,
            /// <summary>
            /// No layout for PreassignSample is seeded by the shown migrations.
            /// </summary>
            PreassignSample = 4,
        }
        public enum PathologyTechnique
        {
            HISTOLOGY = 0,
            CRYOSECTION_HISTOLOGY = 1,
            FNA = 2,
            IHC_FOR_HER2 = 3,
            HIC_HE = 4,
            ELECTRON_MICROSCOPY = 5,
            Histoplasmosis = 6,
            Morphology = 7,
            MorphologyDecalcification = 8,
            ImmunohistochemistryMorphology = 9,
            ImmunohistochemistryMorphologyDecalcification = 10,
            EM = 11,
            FS = 12,
            IHC = 13,
            IL = 14,
            ISH = 15,
            KASOP = 16,
            KASOT = 17,
        }

        /// <summary>
        /// Stored as CaseStudy.CsStatus (int) and as the status of specimens, cassettes and slides;
        /// the numbers follow the order of the workflow, since callers compare them with &lt; and &lt;=.
        /// </summary>
        public enum CASESTUDY_STATUS
        {
            NONE = 0,
            ACCEPTED = 1,
            PHAU_TICH = 2,
            DANG_PHAU_TICH = 3,
            DANG_KHU_CALCI = 4,
            CASSETTE_COMPLETE = 5,
            CASSETTE_ASSIGN = 6,
            IN = 7,
            PREPROCESSED = 8,
            PROCESSED = 9,
            CASSETTE_BEING_SCANNED = 10,
            CASSETTE_BEING_SECTIONED = 11,
            WAIT_MOVE_TRAY = 12,
            ON_TRAY = 13,
            READY_STORAGED = 14,
            STORAGE = 15,
            STORAGED = 16,
            STORED = 17,
            COMPLETED = 18,
            COMPLETGED = COMPLETED,
            RELEASED = 19,
            DONE = 20,
            ARCHIVED = 21,
            RETURNED = 22,
            DESTROYED = 23,
            CANCEL = 24,
            DISCARD = 25,
        }

        /// <summary>
        /// HL7 OBR-25 result status for a CsStatus: O received, I in process, F final, X cancelled.
        /// </summary>
        public static readonly Dictionary<int, string> CASESTUDY_STATUS_STRING = new Dictionary<int, string>()
        {
            // an order cancelled by the HIS has CsStatus -1 (CaseStudyStateV2.CANCEL)
            { -1, "X" },
            { (int)CASESTUDY_STATUS.NONE, "O" },
            { (int)CASESTUDY_STATUS.ACCEPTED, "I" },
            { (int)CASESTUDY_STATUS.PHAU_TICH, "I" },
            { (int)CASESTUDY_STATUS.DANG_PHAU_TICH, "I" },
            { (int)CASESTUDY_STATUS.DANG_KHU_CALCI, "I" },
            { (int)CASESTUDY_STATUS.CASSETTE_COMPLETE, "I" },
            { (int)CASESTUDY_STATUS.CASSETTE_ASSIGN, "I" },
            { (int)CASESTUDY_STATUS.IN, "I" },
            { (int)CASESTUDY_STATUS.PREPROCESSED, "I" },
            { (int)CASESTUDY_STATUS.PROCESSED, "I" },
            { (int)CASESTUDY_STATUS.CASSETTE_BEING_SCANNED, "I" },
            { (int)CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED, "I" },
            { (int)CASESTUDY_STATUS.WAIT_MOVE_TRAY, "I" },
            { (int)CASESTUDY_STATUS.ON_TRAY, "I" },
            { (int)CASESTUDY_STATUS.READY_STORAGED, "F" },
            { (int)CASESTUDY_STATUS.STORAGE, "F" },
            { (int)CASESTUDY_STATUS.STORAGED, "F" },
            { (int)CASESTUDY_STATUS.STORED, "F" },
            { (int)CASESTUDY_STATUS.COMPLETED, "F" },
            { (int)CASESTUDY_STATUS.RELEASED, "F" },
            { (int)CASESTUDY_STATUS.DONE, "F" },
            { (int)CASESTUDY_STATUS.ARCHIVED, "F" },
            { (int)CASESTUDY_STATUS.RETURNED, "F" },
            { (int)CASESTUDY_STATUS.DESTROYED, "F" },
            { (int)CASESTUDY_STATUS.CANCEL, "X" },
            { (int)CASESTUDY_STATUS.DISCARD, "X" },
        };

        public enum PATHOLOGY_STAGE
        {
            ACCESSION = 0,
            GROSSING = 1,
            TISSUE_PROCESSING = 2,
            EMBEDDING = 3,
            SECTIONING = 4,
            SLIDE_TRAY = 5,
            STORAGE = 6,
            FINISHED = 7,
        }

        /// <summary>
        /// The stage a timeline node is filed under, by the status of the object.
        /// </summary>
        public static readonly Dictionary<CASESTUDY_STATUS, PATHOLOGY_STAGE> CASE_STUDY_MAP_STAGE = new Dictionary<CASESTUDY_STATUS, PATHOLOGY_STAGE>()
        {
            { CASESTUDY_STATUS.NONE, PATHOLOGY_STAGE.ACCESSION },
            { CASESTUDY_STATUS.ACCEPTED, PATHOLOGY_STAGE.ACCESSION },
            { CASESTUDY_STATUS.PHAU_TICH, PATHOLOGY_STAGE.GROSSING },
            { CASESTUDY_STATUS.DANG_PHAU_TICH, PATHOLOGY_STAGE.GROSSING },
            { CASESTUDY_STATUS.DANG_KHU_CALCI, PATHOLOGY_STAGE.GROSSING },
            { CASESTUDY_STATUS.CASSETTE_COMPLETE, PATHOLOGY_STAGE.TISSUE_PROCESSING },
            { CASESTUDY_STATUS.CASSETTE_ASSIGN, PATHOLOGY_STAGE.TISSUE_PROCESSING },
            { CASESTUDY_STATUS.IN, PATHOLOGY_STAGE.TISSUE_PROCESSING },
            { CASESTUDY_STATUS.PREPROCESSED, PATHOLOGY_STAGE.TISSUE_PROCESSING },
            { CASESTUDY_STATUS.PROCESSED, PATHOLOGY_STAGE.EMBEDDING },
            { CASESTUDY_STATUS.CASSETTE_BEING_SCANNED, PATHOLOGY_STAGE.SECTIONING },
            { CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED, PATHOLOGY_STAGE.SECTIONING },
            { CASESTUDY_STATUS.WAIT_MOVE_TRAY, PATHOLOGY_STAGE.SLIDE_TRAY },
            { CASESTUDY_STATUS.ON_TRAY, PATHOLOGY_STAGE.SLIDE_TRAY },
            { CASESTUDY_STATUS.READY_STORAGED, PATHOLOGY_STAGE.STORAGE },
            { CASESTUDY_STATUS.STORAGE, PATHOLOGY_STAGE.STORAGE },
            { CASESTUDY_STATUS.STORAGED, PATHOLOGY_STAGE.STORAGE },
            { CASESTUDY_STATUS.STORED, PATHOLOGY_STAGE.STORAGE },
            { CASESTUDY_STATUS.COMPLETED, PATHOLOGY_STAGE.FINISHED },
            { CASESTUDY_STATUS.RELEASED, PATHOLOGY_STAGE.FINISHED },
            { CASESTUDY_STATUS.DONE, PATHOLOGY_STAGE.FINISHED },
            { CASESTUDY_STATUS.ARCHIVED, PATHOLOGY_STAGE.STORAGE },
            { CASESTUDY_STATUS.RETURNED, PATHOLOGY_STAGE.FINISHED },
            { CASESTUDY_STATUS.DESTROYED, PATHOLOGY_STAGE.FINISHED },
            { CASESTUDY_STATUS.CANCEL, PATHOLOGY_STAGE.FINISHED },
            { CASESTUDY_STATUS.DISCARD, PATHOLOGY_STAGE.FINISHED },
        };

        public enum TimeNodeType
        {
            NONE = 0,
            Wait = 1,
            Processing = 2,
            Done = 3,
            START = 4,
            END = 5,
        }

        /// <summary>
        /// The parts of a specimen code "000042.24" (order.year) that GetDataSort returns.
        /// </summary>
        public enum PATHOLOGY_CODE_FIELD
        {
            SPECIMEN_ORDER = 0,
            YEAR = 1,
        }

        public enum PathologyObject
        {
            CaseStudy = 0,
            Specimen = 1,
            CASSETTE = 2,
            KHOI = 3,
            LAM = 4,
        }

        public enum LogType
        {
            CaseStudy_Insert = 0,
            CaseStudy_Update = 1,
            CaseStudy_WSIStatus = 2,
            AddVisit = 3,
            UpdateVisit = 4,
            AddReport = 5,
            Read = 6,
            ApprovingReport = 7,
            ApprovedReport = 8,
            CreateAnnotation = 9,
            UpdateAnnotation = 10,
            DeleteAnnotation = 11,
            DELETE_KEYIMAGE = 12,
            LOG_SHARED_CASESTUDY = 13,
            Gross_Activate_Cassette = 14,
            Gross_DeActivate_Cassette = 15,
            Gross_Add_Cassette = 16,
            Gross_Add_Decalc_Cassette = 17,
            Gross_Remove_Decalc_Cassette = 18,
            Gross_Add_Decription_File = 19,
            Gross_Remove_Decription_File = 20,
            Gross_Add_Image_File = 21,
            Gross_Finish = 22,
            LOG_SECTIONING = 23,
            LOG_SCAN_SLIDE_BARCODE = 24,
            LOG_SECTIONING_DESELECT_SLIDE_LABEL = 25,
            LOG_FINISH_SECTIONING = 26,
        }

        public enum FormType
        {
            Main = 0,
            MultilayerForm = 1,
        }

        public enum RoleType
        {
            NotSpecified = 0,
            All = 1,
        }

        /// <summary>
        /// The one-letter label starts a storage code: S (sáng) before 12:00, C (chiều) to 15:59,
        /// T (tối) from 16:00.
        /// </summary>
        public enum PartOfDay
        {
            [Description("S")]
            Am = 0,
            [Description("C")]
            Afternoon = 1,
            [Description("T")]
            Pm = 2,
        }

        /// <summary>
        /// Counts the users who labelled, up to the LabelingMode, then Approved.
        /// </summary>
        public enum LabelStatus
        {
            None = 0,
            OneUser = 1,
            TwoUsers = 2,
            ThreeUsers = 3,
            Approved = 10,
        }

        /// <summary>
        /// How many users must label a case; LabelStatus takes the same number.
        /// </summary>
        public enum LabelingMode
        {
            OneUser = 1,
            TwoUsers = 2,
            ThreeUsers = 3,
        }

        public enum LabelSlideStatus
        {
            Pending = 0,
            Approved = 1,
            Declined = 2,
        }

        public enum SESSION_STATUS
        {
            NOT_YET = 0,
            NOT_START = 1,
            COUNTING = 2,
            OVER = 3,
        }

        public enum TRAY_STATUS
        {
            DEFAULT = 0,
            ON_SHELF = 1,
            RECEIVED_RESULTS_OF_THE_SCANNER = 2,
        }

        /// <summary>
        /// Where a patient, case study or order type comes from; stored as text.
        /// </summary>
        public static class From
        {
            public const string HIS = "HIS";
            public const string DPS = "DPS";
            public const string DPS_VT = "DPS_VT";
        }

        public enum DataType
        {
            OT_TYPE = 0,
            SINGLE_SELECT = 1,
            MULTI_SELECT = 2,
        }

        /// <summary>
        /// Report.State and CaseStudy.State (int): 0 none, 1 đang đọc, 2 chờ duyệt, 3 đang duyệt,
        /// 4 đã duyệt, as PrintTemplateController shows them.
        /// </summary>
        public enum ReportState
        {
            None = 0,
            Reading = 1,
            Reported = 2,
            Approving = 3,
            Approved = 4,
        }

        public enum CodeStatus
        {
            Pending = 0,
            Used = 1,
            Rejected = 2,
        }

        public enum REQUEST_STORAGE_STATUS
        {
            Initialize = 0,
            PendingPermission = 1,
            APPROVING = 2,
            APPROVED = 3,
            DENIED = 4,
            Stored = 5,
            Exported = 6,
            RefuseToStore = 7,
        }

        /// <summary>
        /// NH codes start with the part of day; the others with the label of their type.
        /// </summary>
        public enum STORAGE_COLLECTION_TYPE
        {
            [Description("NH")]
            NH = 0,
            [Description("TD")]
            AUTO = 1,
            [Description("DX")]
            SuggestionToStorage = 2,
        }

        public enum TimeUnit
        {
            Day = 0,
            Month = 1,
            Year = 2,
        }

        public enum DecalcificationType
        {
            Acid = 0,
            EDTA = 1,
        }

        public enum SmearType
        {
            Conventional = 0,
            LiquidBased = 1,
        }

        public enum SpecimentStatus
        {
            Good = 0,
            NotGood = 1,
        }

        public enum SpecimensType
        {
            Histopathology = 0,
            Cytology = 1,
        }

        public enum Operator
        {
            And = 0,
            Or = 1,
        }

        public enum BoneType
        {
            NotBone = 0,
            Bone = 1,
        }

        public enum AIStatus
        {
            None = 0,
            Running = 1,
            Done = 2,
            Error = 3,
        }

        /// <summary>
        /// State of a case study when it is created, before any report (ReportState.None).
        /// </summary>
        public enum CSSTATE
        {
            INITIAL = 0,
        }

        /// <summary>
        /// FORMAT_ values are composite formats for string.Format; the others are DateTime formats.
        /// </summary>
        public static class DateFormat
        {
            public const string FORMAT_ddMMyyyy = "{0:dd/MM/yyyy}";
            public const string FORMAT_ddMMYYY_HHmmss = "{0:dd/MM/yyyy HH:mm:ss}";
            public const string HHmmddMMyyyy = "HH:mm dd/MM/yyyy";
        }

        public static class CommonInfoName
        {
            /// <summary>
            /// Followed by 1..10 it names a slide label property of the label response.
            /// </summary>
            public const string SLIDE_LABEL = "SlideLabel";
        }
        /*
        * Cấu hình hệ thống trả kết quả tự động
        */
        public class ESignatureConfigKeys
        {
            // Key trong databaseconfig
            // Cờ trả kết quả tự động - 1: Active, 0: Inactive
            public static string AutoESignatureEnabled = "AutoESignatureEnabled";

            // Khung giờ trả kết quả tự động (Giờ bắt đầu) - 2 dấu số
            // Mặc định: 17
            public static string AutoESignatureStartHour = "AutoESignatureStartHour";
            /// <summary>
            /// Stored as its own key alongside the hour, so start and end times are each split into
            /// an hour key and a minute key.
            /// </summary>
            public static string AutoESignatureStartMinute = "AutoESignatureStartMinute";
            public static string AutoESignatureEndHour = "AutoESignatureEndHour";
            public static string AutoESignatureEndMinute = "AutoESignatureEndMinute";

            // Hình thức trả kết quả theo LIS
            // 1: Theo Ngày thực hiện
            // 0 : Theo Thời gian duyệt kết quả
            // Mặc định = 0
            public static string AutoESignatureRequirementApproved = "AutoESignatureRequirementApproved";

            // Khoảng thời gian chạy khi có lỗi. - Giống hành vi với Hangfire retry khi có exception
            // Mặc định là 30 phút
            public static string AutoESignatureRunMinuteError = "AutoESignatureRunMinuteError";

            // Khoảng thời gian chạy lại Auto E-Sig khi chạy gần đến thời gian dừng.
            // Đơn vị tính theo phút. Ngay sau khi chạy xong một lần tự động ký.
            // Mặc định 10 phút
            public static string NextAutoESignatureJobMinutes = "NextAutoESignatureJobMinutes";
        }

    }
}
