/*
 * Observation types searched either with paging and sorting or by keyword alone, and fetched by
 * one or more OT group ids.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IObservationTypeRepository : IRepository<ObservationType>
    {
        /// <summary>
        /// isEnable and all are nullable, so a caller can pass null for either.
        /// </summary>
        List<ObservationType> Search(string name, int take, int skip, ref int total, string sortField, string sortDir, bool? isEnable, bool? all);
        List<ObservationType> Search(string keyword);
        List<ObservationType> GetByOtGroupIds(List<string> otGroupIds);
        List<ObservationType> GetByOtGroupId(string otGroupId);
    }
}
