namespace Models
{
    /// <summary>
    /// Nhóm người dùng (Admin, Anh 2 người này có thể hiển thị checkbox và có cho phép thêm mới, sửa, xoá)
    /// (Pathologist,IT: Kỹ thuật viên, Cán bộ) - Anh không cho thêm mới, sửa, xoá mà chỉ dùng làm default luôn và nhìn thôi )
    /// Chỉnh sửa bảng này phần Role, quyền chỉ hiển thị và default
    /// </summary>
    public class Role : MongoObject
    {
        public string Name { get; set; }
        /// <summary>
        /// Numeric role code, kept separate from the document Id.
        /// </summary>
        public int Code { get; set; }
    }
}
