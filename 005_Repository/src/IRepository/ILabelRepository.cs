using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    /// <summary>
    /// Labels with name search and paging.
    /// </summary>
    public interface ILabelRepository : IRepository<Label>
    {
        List<Label> GetEnable();
        /// <summary>
        /// out total must be assigned by every implementation.
        /// </summary>
        List<Label> SearchByName(string name, int take, int skip, out int total, string sortField, string sortDir);
    }
}
