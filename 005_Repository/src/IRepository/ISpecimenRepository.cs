/*
 * Specimen storage on the generic repository. It provides paged filtering with and without the
 * current user's id, and wait, processing and done timeline logging with a separate parameterless
 * ExcuteTimelineCmdDB. Specimens can be stored with an expiry date, and converted into MongoDB
 * write models for BulkWrite.
 */
using Models;
using Models.Request.Specimen;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ISpecimenRepository : IRepository<Specimen>
    {
        List<Specimen> GetListByFilter(GetSpecimenRequest request, ref int total);
        List<Specimen> GetListByFilter(GetSpecimenRequest request, string currentUserId, ref int total);
        
        void LogWaitNode(Specimen specimen);
        void LogProcessingNode(Specimen specimen);
        void LogDoneNode(Specimen specimen);
        void LogDoneNodes(List<Specimen> specimens);

        void ExcuteTimelineCmdDB();

        /// <summary>
        /// Unlike the cassette and slide versions, this takes no user id or name.
        /// </summary>
        List<Specimen> StoreListSpecimen(List<Specimen> specimens, DateTime expireStorageDate);

        WriteModel<Specimen> ConvertSpecimenToUpdateCommand(Specimen specimen);
        /// <summary>
        /// The result is the List&lt;WriteModel&lt;Specimen&gt;&gt; type that the inherited
        /// BulkWrite takes.
        /// </summary>
        List<WriteModel<Specimen>> ConvertListSpecimenToUpdateCommand(List<Specimen> listSpecimen);
    }
}
