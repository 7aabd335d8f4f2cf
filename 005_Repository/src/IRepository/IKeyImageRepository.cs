/*
 * Key images looked up by slide, by case study or by a search. UpdateImage and GetImage work with
 * strings.
 */
using Models;
using System.Collections.Generic;

namespace Repository.IRepository
{
    public interface IKeyImageRepository : IRepository<KeyImages>
    {
        /// <summary>
        /// The search combines a title with four int arguments.
        /// </summary>
        List<KeyImages> SearchKeyImage(string title, int x, int y, int w, int h);
        List<KeyImages> GetBySlideId(string slideID);
        List<KeyImages> GetBySlideIds(List<string> slideID);
        List<KeyImages> GetManualUploadByCasestudyId(string casestudyId);
        /// <summary>
        /// Returns a count rather than the images themselves.
        /// </summary>
        int GetNumberKeyImageBySlideId(string slideID);
        string UpdateImage(string id, KeyImages keyImage);
        string GetImage(string keyId);
    }
}
