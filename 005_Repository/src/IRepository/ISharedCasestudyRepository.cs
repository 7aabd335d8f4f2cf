/*
 * Shared case-study links: creating a link, looking it up by token or id, listing by case-study
 * id, and checking validity.
 */
using Models;
using Models.ItemView;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ISharedCasestudyRepository : IRepository<SharedCasestudy>
    {
        /// <summary>
        /// Takes an entity and returns the SharedCasestudyItem view.
        /// </summary>
        SharedCasestudyItem AddSharedCasestudy(SharedCasestudy sharedCasestudy);
        SharedCasestudy GetByToken(string token);
        SharedCasestudy GetValidByToken(string token);
        SharedCasestudyItem GetItemById(string SCID);
        List<SharedCasestudyItem> GetListSCByCSID(string CSID);
        List<SharedCasestudy> GetListByCSID(string CSID);
        bool CheckValidSharedLink(string SCID);
        /// <summary>
        /// Returns a string rather than the bool returned by CheckValidSharedLink.
        /// </summary>
        string CheckValidSharedLinkByToken(string token);
    }
}
