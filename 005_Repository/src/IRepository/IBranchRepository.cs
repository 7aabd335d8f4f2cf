/*
 * Branch name search with take, skip and an out total, plus name lookup and the enabled list.
 */
using System.Collections.Generic;
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IBranchRepository : IRepository<Branch>
    {
        List<Branch> SearchByName(string name, int take, int skip, out int total);
        Branch GetByName(string name);
        List<Branch> GetEnable();
    }
}
