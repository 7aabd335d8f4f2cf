/*
 * Finds a user's saved export templates for one grid type, either all of them or one found by
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Models;
using static Utilities.Constants;
using Repository.IRepository;

namespace Repository.Repository
{
    public class UserExportTemplateRepository : GenericRepository<UserExportTemplate>, IUserExportTemplateRepository
    {

        public UserExportTemplateRepository(IDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Both user and grid type must match; a user with no templates of this type gets an empty
        /// list.
        /// </summary>
        public List<UserExportTemplate> GetByUserIdAndType(string UserId, GridType type)
        {
            return this.GetQueryable().Where(t => t.UserId == UserId && t.Type == type).ToList();
        }
        public UserExportTemplate GetByUserIdAndName(string UserId, string name, GridType type)
        {
            // The name is compared exactly within one user and grid type; null if absent.
            return this.GetQueryable().Where(t => t.UserId == UserId && t.Name == name && t.Type == type).FirstOrDefault();
        }
    }
}
