/*
 * Lists and validates forms of one form type. Search filters by keyword against both the name and
 * its unsigned form, orders the matches and hands them to the inherited paging helper, which also
 * reports the total count before paging. IsExistedName checks for a duplicate name within the same
 * form type.
 */
using Models;
using Models.Request;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Repository.Repository
{
    public class FormRepository : GenericRepository<MForm>, IFormRepository
    {
        private readonly IDatabaseContext _context;

        public FormRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        public List<MForm> Search(GetListFormRequest request, ref int total)
        {
            // Keyword must not be null. Both sides are upper-cased so matching ignores case, and
            // the unsigned keyword is compared with UnsignName so input typed without diacritics
            // still matches.
            string keyword = request.Keyword.ToUpper();
            string unsignKeyword = Utilities.Utilities.ConvertToUnSign(keyword);
            var query = GetQueryable().Where(t => t.FormType == request.FormType &&
                                               (t.Name.ToUpper().Contains(keyword) ||
                                                t.UnsignName.ToUpper().Contains(unsignKeyword)
                                               )
                                         );

            if (string.IsNullOrEmpty(request.SortField) || string.IsNullOrEmpty(request.SortDir))
            {
                query = query.OrderByDescending(t => t.Id);
            }
            else
            {
                // Any SortDir other than exactly "asc" sorts descending, and an unknown SortField
                // leaves the query with no ordering at all.
                bool isAsc = request.SortDir == "asc";
                switch (request.SortField)
                {
                    case "Name":
                        query = isAsc ? query.OrderBy(t => t.Name) : query.OrderByDescending(t => t.Name);
                        break;
                    case "Id":
                        query = isAsc ? query.OrderBy(t => t.Id) : query.OrderByDescending(t => t.Id);
                        break;
                    default: break;
                }
            }
            return GetPaginated(query, out total, request.Skip, request.Take);
        }

        public bool IsExistedName(string formName, Constants.FormType formType, string formId, bool isUpdate)
        {
            var forms = GetQueryable().Where(t => t.FormType == formType && t.Name == formName);
            // On update the form being edited is excluded, so saving it under its own name is not
            // reported as a duplicate.
            if (isUpdate)
            {
                forms = forms.Where(t => t.Id != formId);
            }
            return forms.FirstOrDefault() != null;
        }
    }
}
