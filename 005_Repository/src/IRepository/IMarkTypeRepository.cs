/*
 * Mark types looked up by id and name together, or searched by name with take, skip and sort
 * arguments.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IMarkTypeRepository : IRepository<MarkType>
    {
        /// <summary>
        /// The id comes first, then the name, which is the reverse of the method name.
        /// </summary>
        MarkType GetByNameAndId(string id, string name);
        List<MarkType> SearchByName(string name, int take, int skip, ref int total, string sortField, string sortDir);

    }
}
