/*
 * User-branch links looked up by user and branch together, or as lists by either one.
 */
using Models;
using System.Collections.Generic;

namespace Repository.IRepository
{
    public interface IUserBranchRepository : IRepository<UserBranch>
    {
        UserBranch GetByUserIdAndBranchId(string userId, string branchId);
        List<UserBranch> GetByUserId(string userId);
        List<UserBranch> GetByBranchId(string branchId);
    }
}
