/*
 * Pap smear OT groups fetched by template id.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IPapSmearOTGroupRepository : IRepository<PapSmearOTGroup>
    {
        List<PapSmearOTGroup> GetByTemplateId(string id);
    }
}
