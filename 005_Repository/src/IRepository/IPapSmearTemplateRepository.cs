/*
 * Pap smear templates searched by keyword, or by a sort-and-search request with an out total.
 */
using Models;
using Models.Request;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IPapSmearTemplateRepository : IRepository<PapSmearTemplate>
    {
        List<PapSmearTemplate> GetByName(string keyword);
        /// <summary>
        /// The out total needs no prior value.
        /// </summary>
        List<PapSmearTemplate> GetByName(SearchAndSortRequest request, out int total);
    }
}
