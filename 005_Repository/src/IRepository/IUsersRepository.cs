using Models;
using Models.Request;
using System;
using System.Collections.Generic;

namespace Repository.IRepository
{
    /// <summary>
    /// User queries exposed to services; the search, sort and paging rules live in UsersRepository.
    /// Users and their lookups.
    /// </summary>
    public interface IUsersRepository : IRepository<User>
    {
        List<string> GetListUserIDByGroupId(string groupId);
        User GetUserByUserName(string userName);
        User GetUserByHisCode(string hisCode);
        List<User> GetUsersByEmail(string email);
        List<User> GetUsersByRole(string role);
        /// <summary>
        /// total receives the match count before skip and take are applied.
        /// Unlike the base paging, skip comes before take here.
        /// </summary>
        List<User> FilterUser(string name,int skip,int take,out int total);
        List<String> GetUserIdsByRole(string role);
        List<User> FilterUser(SearchAndSortRequest request, out int total);
        /// <summary>
        /// A pageSize of 0 on the filter returns all matches on page 1.
        /// total is passed by ref here, while the FilterUser overloads use out.
        /// </summary>
        List<User> GetListByFilter(UserFilterRequest filter, ref int total);
    }
}
