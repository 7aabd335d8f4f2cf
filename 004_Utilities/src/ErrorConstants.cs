namespace Utilities
{
    /// <summary>
    /// Messages the controllers answer with in Result.
    /// </summary>
    public class ErrorConstants
    {
        public class CommonMessage
        {
            public const string EXCEPTION = "Có lỗi xảy ra, vui lòng thử lại sau";
            public const string NOT_FOUND = "Không tìm thấy dữ liệu";
            public const string INVALID_INFO = "Thông tin không hợp lệ";
            public const string INVALID_ID = "Mã không hợp lệ";
        }
    }
}
