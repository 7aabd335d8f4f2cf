/*
 * Body part search with take before skip, sorting and an out total, plus name lookup and the
 * enabled list.
 */
using System.Collections.Generic;
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IBodyPartRepository : IRepository<BodyPart>
    {
        List<BodyPart> SearchByName(string name, int take, int skip, out int total, string sortField, string sortDir);
        BodyPart GetByName(string name);
        List<BodyPart> GetEnable();
    }
}
