/*
 * Form storage with request-based paged search and a name-uniqueness check scoped to a FormType.
 */
using Models;
using Models.Request;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IFormRepository : IRepository<MForm>
    {
        List<MForm> Search(GetListFormRequest request, ref int total);

        /// <summary>
        /// The formId and isUpdate arguments are passed with the name and type on both create and
        /// update calls.
        /// </summary>
        bool IsExistedName(string formName, Constants.FormType formType, string formId, bool isUpdate);
    }
}
