using Models;
using Models.Request.CassetteBatch;
using System;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    /// <summary>
    /// Cassette batch queries and creation. Holders also take on IDisposable, so they must dispose
    /// the repository.
    /// </summary>
    public interface ICassetteBatchRepository : IRepository<CassetteBatch>, IDisposable
    {
        CassetteBatch GetByCassetteId(string id);
        /// <summary>
        /// cassettesIds is optional and defaults to null when the batch is created without explicit
        /// cassettes.
        /// </summary>
        CassetteBatch CreateCassetteBatch(int offset, Constants.PathologyTechnique pathologyTechnique, List<string> cassettesIds = null);
        List<CassetteBatch> GetListByFilter(CassetteBatchFilterRequest filter, ref int total);
    }
}
