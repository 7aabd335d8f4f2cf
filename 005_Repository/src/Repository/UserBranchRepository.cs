/*
 * Queries the links between users and branches from either side. The list methods return an empty
 * list when nothing matches, and the pair lookup returns null.
 */
using Models;
using System.Collections.Generic;
using System.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// UserBranchRepository
    /// </summary>
    public class UserBranchRepository : GenericRepository<UserBranch>, IUserBranchRepository
    {

        /// <summary>
        /// constructor
        /// </summary>
        public UserBranchRepository(IDatabaseContext context) : base(context)
        {

        }


        /// <summary>
        /// getByBranchId
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<UserBranch> GetByBranchId(string branchId)
        {
            // Returns every mapping of the branch, one per linked user record.
            return GetQueryable().Where(t => t.BranchId == branchId).ToList();
        }

        /// <summary>
        /// getByUserId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<UserBranch> GetByUserId(string userId)
        {
            // Returns every branch link of the user; an unknown user gives an empty list.
            return GetQueryable().Where(t => t.UserId == userId).ToList(); ;
        }


        /// <summary>
        /// getByUserIdAndBranchId
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public UserBranch GetByUserIdAndBranchId(string userId, string branchId)
        {
            // Both ids must match; if duplicates exist, only the first is returned.
            return GetQueryable().Where(t => t.UserId == userId && t.BranchId == branchId).FirstOrDefault();
        }


    }
}
