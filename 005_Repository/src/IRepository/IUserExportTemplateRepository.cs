/*
 * Saved export templates per user, scoped by GridType.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IUserExportTemplateRepository: IRepository<UserExportTemplate>
    {
        List<UserExportTemplate> GetByUserIdAndType(string UserId, Constants.GridType type);
        /// <summary>
        /// Fetches one template matching a user, a name and a grid type.
        /// </summary>
        UserExportTemplate GetByUserIdAndName(string UserId, string name, Constants.GridType type);
    }
}
