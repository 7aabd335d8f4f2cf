/*
 * Plain generic repository for UploadToolCode documents, with no queries beyond the inherited
 * ones.
 */
using log4net;
using Microsoft.Extensions.Options;
using Models;
using MongoDB.Driver;
using Repository.IRepository;

namespace Repository.Repository
{
    public class UploadToolCodeRepository : GenericRepository<UploadToolCode>, IUploadToolCodeRepository
    {
        public UploadToolCodeRepository(IDatabaseContext context) : base(context)
        {

        }
    }
}
