/*
 * FileAUItem lookups keyed by user id: by file name, by status with or without a times value, and
 * by re-upload, error and failure criteria.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IFileAUItemRepository : IRepository<FileAUItem>
    {
        FileAUItem GetByFileName(string fileName, string userId);
        /// <summary>
        /// Status and times are passed as plain ints, not as an enum.
        /// </summary>
        List<FileAUItem> GetByUserIdStatusTime(string userID, int status, int times);
        List<FileAUItem> GetByUserIdStatus(string userID, int status);
        List<FileAUItem> GetFileReupload(string userID);
        List<FileAUItem> GetErrorFileByUserId(string userID);
        List<FileAUItem> GetFileAUFailByUserIdStatus(string userID);
    }
}
