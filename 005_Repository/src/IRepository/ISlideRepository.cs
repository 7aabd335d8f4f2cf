/*
 * Slides fetched by case study, system code or task id; counts, detail views and uploader lists
 * are also provided.
 */
using Models;
using Models.ItemView;
using Models.Request;
using System;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ISlideRepository : IRepository<Slides>
    {
        List<Slides> GetByCaseStudyID(string casestudyID);
        int GetNumberSlidesByCaseStudyID(string casestudyID);
        /// <summary>
        /// Takes two bool flags, a date range, a revert flag and a state passed as a plain int.
        /// </summary>
        List<SlideDetail> GetListSlide(bool containError, bool isAssigned, DateTime fromDate, DateTime toDate, bool revert, int state);
        List<UploadedItem> GetListSlideByUploader(string userId, int isRead);
        /// <summary>
        /// Returns an int for the same userId and isRead arguments that GetListSlideByUploader
        /// takes.
        /// </summary>
        int ReadAllSlide(string userId, int isRead);
        SlideDetail GetSlideDetail(string SID);
        SlideDetail GetHideInfoSlideDetail(string SID);
        List<Slides> GetBySystemCodeId(string code);
        Slides GetByTaskId(string taskId);
        /// <summary>
        /// The delete takes a slide id and returns an int, separate from the inherited Delete and
        /// HardDelete.
        /// </summary>
        int DeleteSlide(string slideId);
    }
}
