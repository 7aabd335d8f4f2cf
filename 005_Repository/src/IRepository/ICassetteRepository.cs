/*
 * Cassette-specific storage built on the generic repository: lookups by code, codes or slide id,
 * paged filtering, creating a cassette from a Specimen, turning cassettes into MongoDB write
 * models, and timeline logging through per-node Log calls plus a separate parameterless
 * ExcuteTimelineCmdDB.
 */
using Models;
using Models.Request.Cassette;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ICassetteRepository : IRepository<Cassette>
    {
        Cassette GetByCode(string code);
        List<Cassette> GetByCodes(List<string> codes);
        /// <summary>
        /// Because total is ref, the caller must assign the variable before the call.
        /// </summary>
        List<Cassette> GetListByFilter(GetCassetteRequest request, ref int total);
        /// <summary>
        /// Same request type as the overload above, plus the current user's id.
        /// </summary>
        List<Cassette> GetListByFilter(GetCassetteRequest request, string currentUserId, ref int total);
        Cassette GetByCassetteSlideId(string cassetteSlideId);
        /// <summary>
        /// The list overload returns List&lt;WriteModel&lt;Cassette&gt;&gt;, the type the inherited
        /// BulkWrite accepts.
        /// </summary>
        WriteModel<Cassette> ConvertCassetteToUpdateCommand(Cassette cassette);
        List<WriteModel<Cassette>> ConvertListCassetteToUpdateCommand(List<Cassette> listCassette);
        Cassette InitCassetteBySpecimen(Specimen specimen, Constants.CASESTUDY_STATUS status);
        void LogWaitNode(Cassette cassette);
        void LogProcessingNode(Cassette cassette);
        void LogDoneNode(Cassette cassette);
        void LogDoneNodes(List<Cassette> cassettes);
        void ExcuteTimelineCmdDB();
        List<Cassette> StoreListCassette(List<Cassette> cassettes, DateTime expireStorageDate, string userId, string userName);
        void UpdateCurrentUserCassette(List<string> cassetteIds, string userId, string userName);

    }
}
