/*
 * Loads the grid-column setup that a user saved for one grid type.
 */
using Models;
using MongoDB.Driver;
using System;
using System.Linq;
using Repository.IRepository;
using static Utilities.Constants;
using Utilities.Exceptions;

namespace Repository.Repository
{
    /// <summary>
    /// UserGridColumnRepository
    /// </summary>
    public class UserGridColumnRepository : GenericRepository<UserGridColumn>, IUserGridColumnRepository
    {
        private IDatabaseContext _context;
        public UserGridColumnRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// getByUserAndType
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public UserGridColumn GetByUserAndType(string userId,GridType type)
        {
            // Returns the first record matching both grid type and user, or null when the user has
            // none for this type.
            return GetQueryable().Where(t => t.Type==type &&t.UserId == userId).FirstOrDefault();
        }
    }
}
