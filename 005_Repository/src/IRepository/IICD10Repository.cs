/*
 * ICD10 entries with filtered paging, where the count comes back through ref total, and lookup by
 * name.
 */
using Models;
using Models.Request.ICD10;
using System.Collections.Generic;

namespace Repository.IRepository
{
    public interface IICD10Repository: IRepository<ICD10>
    {
        List<ICD10> GetListByFilter(ICD10FilterRequest filter, ref int total);
        ICD10 GetByName(string name);
    }
}
