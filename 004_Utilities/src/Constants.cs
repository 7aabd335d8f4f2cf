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
