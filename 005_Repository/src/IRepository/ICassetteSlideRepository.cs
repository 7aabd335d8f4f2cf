/*
 * Cassette-slide storage on the generic repository, following the cassette contract: paged
 * filtering, lookup by code, write-model conversion for BulkWrite, creating a slide from a
 * Cassette and a status, timeline logging with a separate ExcuteTimelineCmdDB call, and storing a
 * list of slides with an expiry date and the acting user's id and name.
 */
using Models;
using Models.Request.CassetteSlide;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ICassetteSlideRepository : IRepository<CassetteSlide>
    {
        List<CassetteSlide> GetListByFilter(GetCassetteSlideRequest request, ref int total);
        /// <summary>
        /// This overload adds the current user's id to the same request type.
        /// </summary>
        List<CassetteSlide> GetListByFilter(GetCassetteSlideRequest request, string currentUserId, ref int total);
        CassetteSlide GetByCode(string code);
        WriteModel<CassetteSlide> ConvertCassetteSlideToUpdateCommand(CassetteSlide cassetteSlide);
        /// <summary>
        /// Its result fits the inherited BulkWrite(List&lt;WriteModel&lt;CassetteSlide&gt;&gt;).
        /// </summary>
        List<WriteModel<CassetteSlide>> ConvertListCassetteSlideToUpdateCommand(List<CassetteSlide> listCassetteSlide);
        CassetteSlide InitSlideByCassette(Cassette cassette, Constants.CASESTUDY_STATUS status);
        void LogWaitNode(CassetteSlide slide);
        void LogProcessingNode(CassetteSlide slide);
        void LogDoneNode(CassetteSlide slide);
        void LogDoneNodes(List<CassetteSlide> slides);
        void ExcuteTimelineCmdDB();
        List<CassetteSlide> StoreListCassetteSlide(List<CassetteSlide> cassetteSlides, DateTime expireStorageDate, string userId, string userName);
    }
}
