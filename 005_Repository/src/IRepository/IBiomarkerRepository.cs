/*
 * Biomarker filtering with a ref total, which must be assigned before the call, plus lookup by
 * name.
 */
using System.Collections.Generic;
using Models;
using Models.Request.Biomarker;

namespace Repository.IRepository
{
    public interface IBiomarkerRepository : IRepository<Biomarker>
    {
        List<Biomarker> GetListByFilter(BiomarkerFilterRequest filter, ref int total);
        Biomarker GetByName(string name);
    }
}
