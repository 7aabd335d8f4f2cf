/*
 * Stores key image records that belong to slides and case studies, and resolves their files on
 * disk. The directory comes from the injected AppSettings: FileDirectory when it is set, otherwise
 * WebRootPath. SaveKeyImage records that directory on the document, and GetImage reads it back to
 * build a full file path. UpdateImage deletes a record and re-adds it under a new Id, pointing
 * ModifiedFrom at the given id. Searching works either by title or by position and size.
 */
using Models;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Options;
using Utilities.Extension;
using Utilities;

namespace Repository.Repository
{
    public class KeyImageRepository : GenericRepository<KeyImages>, IKeyImageRepository
    {
        private readonly IDatabaseContext _context;
        private readonly IOptions<AppSettings> _setting;
        public KeyImageRepository(IOptions<AppSettings> setting, IDatabaseContext context) : base(context)
        {
            _setting = setting;
            _context = context;
        }

        /// <summary>
        /// Images come back oldest first by CreatedDate. The same ordering holds for the
        /// multi-slide lookup below.
        /// </summary>
        public List<KeyImages> GetBySlideId(string slideID)
        {
            return GetQueryable().Where(t => t.SlideId == slideID).OrderBy(t => t.CreatedDate).ToList();
        }

        public List<KeyImages> GetBySlideIds(List<string> slideIDs)
        {
            return GetQueryable().Where(t => slideIDs.Contains(t.SlideId)).OrderBy(t => t.CreatedDate).ToList();
        }

        /// <summary>
        /// The matching documents are loaded into a list and counted in memory.
        /// </summary>
        public int GetNumberKeyImageBySlideId(string slideID)
        {
            return GetQueryable().Where(ki => ki.SlideId.Equals(slideID)).ToList().Count;
        }

        /// <summary>
        /// The record is deleted and then re-added with a freshly generated ObjectId. RealId and
        /// CreatedDate are kept, and ModifiedFrom stores the id passed in. The new Id is returned.
        /// </summary>
        public string UpdateImage(string id, KeyImages keyImage)
        {
            Delete(keyImage);

            //save new image
            var keyImageCopy = new KeyImages();
            keyImageCopy = keyImage;
            keyImageCopy.Id = ObjectId.GenerateNewId().ToString();
            keyImageCopy.RealId = keyImage.RealId;
            keyImageCopy.ModifiedFrom = id;
            keyImageCopy.CreatedDate = keyImage.CreatedDate;
            Add(keyImageCopy);

            return keyImageCopy.Id;
        }

        public string SaveKeyImage(KeyImages keyImage)
        {
            var collection = _context.KeyImages;

            // RealId is copied from Id before the insert. After the insert, the update below
            // writes the Id as it stands then into RealId.
            keyImage.RealId = keyImage.Id;

            var directory = !string.IsNullOrEmpty(_setting.Value.FileDirectory)
                ? _setting.Value.FileDirectory
                : _setting.Value.WebRootPath;

            keyImage.FileDirectory = directory;
            collection.InsertOne(keyImage);

            var update = Builders<KeyImages>.Update.Set(k => k.RealId, keyImage.Id);
            collection.UpdateOne(k => k.Id.Equals(keyImage.Id), update);

            // An empty Id is returned as a single space rather than an empty string.
            return keyImage.Id == string.Empty ? " " : keyImage.Id.ToString();
        }

        public List<KeyImages> SearchKeyImage(string title, int x, int y, int w, int h)
        {
            // The title match is a case-sensitive substring test.
            var result = GetQueryable().Where(ki => ki.Title.Contains(title)).ToList();

            // When x, y and w are all at least 10, the title results are discarded. Records are
            // then matched by position and size alone. Each stored value must lie within 10 of the
            // argument; for example, x = 50 matches stored x from 40 to 60.
            if (x >= 10 && y >= 10 && w >= 10)
            {
                result = GetQueryable().Where(ki => ki.x - 10 <= x &&
                           ki.x + 10 >= x &&
                           ki.y - 10 <= y &&
                           ki.y + 10 >= y &&
                           ki.w - 10 <= w &&
                           ki.w + 10 >= w)
                    .ToList();
            }

            return result;
        }

        public string GetImage(string keyId)
        {
            var key = GetById(keyId);
            // An unknown id throws MDataException with the common not-found message.
            if (key == null) { throw new MDataException(ErrorConstants.CommonMessage.NOT_FOUND); }

            // The directory stored when the image was saved is used; WebRootPath is the fallback
            // when none was stored.
            var directory = !string.IsNullOrEmpty(key.FileDirectory)
                ? key.FileDirectory
                : _setting.Value.WebRootPath;
            // Forward slashes in ImagePath become backslashes. For example, "a/b.png" resolves to
            // directory\Uploads\KeyImage\a\b.png.
            var strPath = Regex.Replace(key.ImagePath, @"/", @"\");
            return directory + @"\Uploads\KeyImage\" + strPath;
        }

        /// <summary>
        /// Returns every key image whose CasestudyId equals the given id, with no particular order.
        /// </summary>
        public List<KeyImages> GetManualUploadByCasestudyId(string casestudyId) {
            return GetQueryable().Where(t => t.CasestudyId == casestudyId).ToList();
        }
    }
}
