/*
 * Reducing agents listed through a filter with a ref total, or fetched by name.
 */
using Models;
using Models.Request.ReducingAgent;
using System.Collections.Generic;

namespace Repository.IRepository
{
    public interface IReducingAgentRepository : IRepository<ReducingAgent>
    {
        List<ReducingAgent> GetListByFilter(ReducingAgentFilterRequest filter, ref int total);
        ReducingAgent GetByName(string name);
    }
}
