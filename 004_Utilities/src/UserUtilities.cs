using System.Collections.Generic;

namespace Utilities
{
    public static class UserUtilities
    {
        /// <summary>
        /// Every role name the Authorize attributes of the API name.
        /// </summary>
        public static List<string> ListRoles()
        {
            return new List<string>()
            {
                "admin",
                "Bác sĩ duyệt",
                "Bác sĩ đọc",
                "Kỹ thuật viên",
                "Cấu hình hệ thống",
                "Cắt mảnh lam",
                "Khớp lam",
                "Quản lý branch",
                "Quản lý danh mục",
                "Quản lý group user",
                "Quản lý mẫu báo cáo / mẫu in",
                "Quản lý phương pháp nhuộm",
                "Quản lý user",
                "Review gán nhãn",
                "Xử lý mẫu",
            };
        }
    }
}
