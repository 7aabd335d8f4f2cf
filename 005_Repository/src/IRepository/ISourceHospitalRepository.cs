/*
 * Source hospitals fetched by name, or searched by name with paging, sorting and an out total.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ISourceHospitalRepository : IRepository<SourceHospital>
    {
        SourceHospital GetByName(string name);
        List<SourceHospital> SearchByName(string name, int take, int skip, out int total, string sortField, string sortDir);
    }
}
