/*
 * Stores uploaded file records and queries them by user, by status code and by the Times counter.
 */
using Models;
using Repository.IRepository;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Repository.Repository
{
    public class FileAUItemRepository : GenericRepository<FileAUItem>, IFileAUItemRepository
    {
        private readonly IDatabaseContext _context;
        public FileAUItemRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Keeps the uploaded name in OriginFileName and makes FileName distinct by inserting a
        /// marker and the record id before the extension, using the Id the object holds before
        /// base.Add runs. Example: scan.pdf with id 42 becomes scan_D_H_19__42.pdf.
        /// </summary>
        public override FileAUItem Add(FileAUItem obj)
        {
            obj.OriginFileName = obj.FileName;
            string extension = Path.GetExtension(obj.FileName);
            string fileName = Path.GetFileNameWithoutExtension(obj.FileName);
            obj.FileName = $"{fileName}_D_H_19__{obj.Id.ToString()}{extension}";

            return base.Add(obj);
        }

        public FileAUItem GetByFileName(string fileName, string userId)
        {
            return GetQueryable().Where(t => t.FileName == fileName && t.UserId == userId).FirstOrDefault();
        }

        public List<FileAUItem> GetByUserIdStatus(string userID, int status)
        {
            return GetQueryable().Where(t => t.UserId == userID && t.Status == status).ToList();
        }

        /// <summary>
        /// Times must be strictly greater than the given value, so passing 2 returns only records
        /// with Times of 3 or more.
        /// </summary>
        public List<FileAUItem> GetByUserIdStatusTime(string userID, int status, int times)
        {
            return GetQueryable().Where(t => t.UserId == userID && t.Status == status && t.Times > times).ToList();
        }

        public List<FileAUItem> GetErrorFileByUserId(string userID)
        {
            return GetQueryable().Where(f => (f.Status == 199 || f.Status == 99) && f.Times > 2).ToList();
        }

        public List<FileAUItem> GetFileAUFailByUserIdStatus(string userID)
        {
            return GetQueryable().Where(t => t.UserId == userID && (t.Status == 99 || t.Status == 199)).ToList();
        }

        /// <summary>
        /// Times &lt;= 2 here and Times &gt; 2 in GetErrorFileByUserId split records in status 99
        /// or 199 between the two lists: one with Times 2 is offered for reupload, one with Times 3
        /// counts as an error file.
        /// </summary>
        public List<FileAUItem> GetFileReupload(string userID)
        {
            return GetQueryable().Where(f => (f.Status == 1 || f.Status == 199 || f.Status == 99 || f.Status == 2 || f.Status == 3 || f.Status == 11) && f.Times <= 2).ToList();
        }
    }
}
