/*
 * Searches, sorts, pages and role-resolves user accounts stored in MongoDB. The class uses its
 * inherited User collection for user data, and keeps its own context to reach the role, group-role
 * and user-group collections. Add stores a ConvertToUnSign copy of FullName so that the keyword
 * search can also match on UnsignFullName. Role lookups come from two sources. GetUsersByRole goes
 * role → groups → group members → users, while GetUserIdsByRole reads each user's own Roles array.
 * List methods report the pre-paging count through total before skipping and taking.
 */
using Models;
using Models.Request;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Utilities;
using Models.Request.StorageNotification;

namespace Repository.Repository
{
    public class UsersRepository : GenericRepository<User>, IUsersRepository
    {
        /// <summary>
        /// Kept apart from the base members so the class can reach collections other than users,
        /// such as Roles, GroupRoles and UserGroupMappings.
        /// </summary>
        private readonly IDatabaseContext _context;
        public UsersRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }
        /// <summary>
        /// Builds its own DatabaseContext from the connection string and database name, then points
        /// the inherited Database and DbSet at the "User" collection.
        /// </summary>
        public UsersRepository(string MongoConnectionString, string MongoDatabase)
        {
            _context = new DatabaseContext(MongoConnectionString, MongoDatabase);
            Database = _context.Database;
            DbSet = Database.GetCollection<User>("User");
        }
        /// <summary>
        /// The unsigned name is written only on this path, so FilterUser's UnsignFullName match
        /// depends on records having gone through Add.
        /// </summary>
        public override User Add(User obj)
        {
            obj.UnsignFullName = Utilities.Utilities.ConvertToUnSign(obj.FullName);
            return base.Add(obj);
        }
        /// <summary>
        /// An empty or null name skips filtering. No ordering is applied, so pages follow the
        /// collection's natural order.
        /// </summary>
        public List<User> FilterUser(string name,int skip,int take, out int total)
        {
            var unsignName = Utilities.Utilities.ConvertToUnSign(name);
            var query = GetQueryable();
            if (!string.IsNullOrEmpty(name))
                query = query.Where(t => t.FullName.Contains(name) || t.UnsignFullName.Contains(unsignName) || t.Username.Contains(name) || t.Code.Contains(name));
            // The count is taken before paging. Example: 120 matches with skip 40 and take 20
            // returns items 41–60 and sets total to 120.
            total = query.Count();
            return query.Skip(skip).Take(take).ToList();
       }
        /// <summary>
        /// Uses the same keyword search as the other overload, then adds sorting before paging.
        /// </summary>
        public List<User> FilterUser(SearchAndSortRequest request, out int total)
        {
            var name = request.Keyword;
            var unsignName = Utilities.Utilities.ConvertToUnSign(name);
            var query = GetQueryable();
            if (!string.IsNullOrEmpty(name))
                query = query.Where(t => t.FullName.Contains(name) || t.UnsignFullName.Contains(unsignName) || t.Username.Contains(name) || t.Code.Contains(name));           
            // Id descending is used unless both a sort field and a direction are given.
            if(string.IsNullOrEmpty(request.SortField) || string.IsNullOrEmpty(request.SortDir))
            {
                query = query.OrderByDescending(t => t.Id); 
            }    
            else
            {
                // Any direction other than "asc" sorts descending.
                var isAscSort = request.SortDir == "asc";
                switch (request.SortField)
                {
                    case "Username":
                        query = isAscSort ? query.OrderBy(t => t.Username) : query.OrderByDescending(t => t.Username);
                        break;
                    // The request must say "Fullname" with a lowercase n, while the sort key is
                    // the FullName property.
                    case "Fullname":
                        query = isAscSort ? query.OrderBy(t => t.FullName) : query.OrderByDescending(t => t.FullName);
                        break;
                    case "PhoneNo":
                        query = isAscSort ? query.OrderBy(t => t.PhoneNo) : query.OrderByDescending(t => t.PhoneNo);
                        break;
                    case "Email":
                        query = isAscSort ? query.OrderBy(t => t.Email) : query.OrderByDescending(t => t.Email);
                        break;
                    // A field name outside these five cases matches no branch and leaves the query
                    // unsorted.
                    case "Id":
                        query = isAscSort ? query.OrderBy(t => t.Id) : query.OrderByDescending(t => t.Id);
                        break;
                }
            }    
            total = query.Count();
            return query.Skip(request.Skip).Take(request.Take).ToList();
        }

        /// <summary>
        /// Loads every mapping for the group into memory and returns their UserIds in order. If a
        /// user is mapped twice, the id appears twice, and a group with no mappings gives an empty
        /// list.
        /// </summary>
        public List<string> GetListUserIDByGroupId(string groupId)
        {
            var userGroups = _context.UserGroupMappings.AsQueryable().Where(t => t.GroupId.Equals(groupId)).ToList();
            var lstResult = new List<string>();
            foreach (var gr in userGroups)
            {
                lstResult.Add(gr.UserId);
            }
            return lstResult;
        }

        public User GetUserByUserName(string userName)
        {
            return GetQueryable().Where(t => t.Username == userName).FirstOrDefault();
        }

        public User GetUserByHisCode(string hisCode)
        {
            return GetQueryable().Where(t => t.HisCode == hisCode).FirstOrDefault();
        }

        public List<User> GetUsersByEmail(string email)
        {
            return GetQueryable().Where(t => t.Email == email).ToList();
        }

        /// <summary>
        /// Resolves users through group membership rather than the user's own Roles field, so it
        /// can differ from GetUserIdsByRole.
        /// </summary>
        public List<User> GetUsersByRole(string role)
        {
            var users = new List<User>(); 

            var RolesQueryable = _context.Roles.AsQueryable();
            var GroupRolesQueryable = _context.GroupRoles.AsQueryable();
            var UserGroupMappingQueryable = _context.UserGroupMappings.AsQueryable();

            // The first Role whose Name equals the argument is used. An unknown role name returns
            // an empty list at once.
            var _role = RolesQueryable.Where(_r => _r.Name.Equals(role)).FirstOrDefault();
            if(_role == null)
            {
                return users;
            }

            var grps = GroupRolesQueryable.Where(_gl => _gl.RoleId.Equals(_role.Id)).ToList();
            // The set removes users who belong to several groups holding the role. Example: a
            // group with u1 and u2 and another with u2 and u3 give three ids, not four.
            HashSet<string> allUserIds = new HashSet<string>();
            foreach(var gr in grps)
            {
                foreach(var item in GetListUserIDByGroupId(gr.GroupId))
                {
                    allUserIds.Add(item);
                }
            }
            foreach(var item in allUserIds)
            {
                // Ids whose user no longer resolves through GetById are left out. The result order
                // follows set enumeration, not group order.
                if(GetById(item) != null)
                    users.Add(GetById(item));
            }

            return users;
        }

        public List<String> GetUserIdsByRole(string role)
        {
            // Matches on the user's own Roles array and returns only their Ids.
            return GetQueryable().Where(en => en.Roles.Contains(role)).Select(en => en.Id).ToList();
        }

        /// <summary>
        /// A pageSize of 0 is rewritten on the caller's filter to the match count, or to 10000 when
        /// there are no matches, and page is set to 1.
        /// </summary>
        public List<User> GetListByFilter(UserFilterRequest filter, ref int total)
        {
            var query = GetQuery(filter);
            total = query.Count();
            if (filter.pageSize == 0)
            {
                filter.pageSize = total > 0 ? total : 10000;
                filter.page = 1;
            }

            // Example: page 3 with pageSize 25 skips 50 and takes 25.
            return query.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
        }
        public IMongoQueryable<User> GetQuery(UserFilterRequest request)
        {
            var queryResult = GetQueryable();
            if (request.Roles != null && request.Roles.Any())
            {
                // Every requested role must be present. With Roles ["a","b"], a user with ["a"] is
                // dropped and one with ["a","b","c"] is kept.
                queryResult = queryResult.Where(en => request.Roles.All(role => en.Roles.Contains(role)));
            }
            string sortField = "";
            bool isSortAcsending = true;
            if (request.sort != null && request.sort.Length > 0)
            {
                sortField = request.sort[0].field;
                // Only the first sort entry counts. Any dir other than "asc" sorts descending.
                isSortAcsending = request.sort[0].dir == "asc";
            }

            if (string.IsNullOrEmpty(sortField))
            {
                queryResult = queryResult.OrderByDescending(t => t.Id);
            }
            else
            {
                if (isSortAcsending)
                {
                    switch (sortField)
                    {
                        case "CreatedDate":
                            queryResult = queryResult.OrderBy(t => t.CreatedDate);
                            break;
                        // Only "CreatedDate" is recognised here. Other field names leave the query
                        // unordered instead of falling back to Id.
                        default:
                            break;
                    }
                }
                else
                {
                    switch (sortField)
                    {
                        case "CreatedDate":
                            queryResult = queryResult.OrderByDescending(t => t.CreatedDate);
                            break;
                        default:
                            break;
                    }
                }
            }
            return queryResult;
        }
    }
}
