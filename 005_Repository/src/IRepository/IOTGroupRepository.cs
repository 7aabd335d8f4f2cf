/*
 * Observation-type groups searched by name with paging, or fetched by name.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IOTGroupRepository : IRepository<OTGroup>
    {
        /// <summary>
        /// total is out here rather than ref, so the caller need not initialise it.
        /// </summary>
        List<OTGroup> SearchByName(string name, int take, int skip, out int total);
        OTGroup GetByName(string name);
    }
}
