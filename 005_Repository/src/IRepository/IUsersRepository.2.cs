using Models;
using Models.Request;
using System.Collections.Generic;

namespace Repository.IRepository
{
    /// <summary>
    /// Users and their lookups.
    /// </summary>
    public interface IUsersRepository : IRepository<User>
    {
        User GetUserByUserName(string userName);
        User GetUserByHisCode(string hisCode);
        List<User> GetUsersByEmail(string email);
        List<User> GetUsersByRole(string role);
        /// <summary>
        /// Unlike the base paging, skip comes before take here.
        /// </summary>
        List<User> FilterUser(string name, int skip, int take, out int total);
        List<User> FilterUser(SearchAndSortRequest request, out int total);
        List<string> GetUserIdsByRole(string role);
        /// <summary>
        /// total is passed by ref here, while the FilterUser overloads use out.
        /// </summary>
        List<User> GetListByFilter(UserFilterRequest filter, ref int total);
    }
}
