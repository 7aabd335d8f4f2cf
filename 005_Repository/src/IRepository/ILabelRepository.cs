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
        /// total is passed by ref and assigned by every implementation.
        /// </summary>
        List<Label> SearchByName(string name, int take, int skip, ref int total, string sortField, string sortDir);
    }
}
