/*
 * Looks up one grid column definition by its grid type. The query comes from the generic base
 * repository, and FirstOrDefault gives null when no document has that type.
 */
using MongoDB.Driver;
using Repository.IRepository;
using System.Linq;
using Models;
using Utilities;

namespace Repository.Repository
{
    public class GridColumnRepository : GenericRepository<GridColumn>, IGridColumnRepository
    {
        public GridColumnRepository(IDatabaseContext context) : base(context)
        {
        }

        public GridColumn GetByType(Constants.GridType type)
        {
            return GetQueryable().Where(t => t.Type == type).FirstOrDefault();
        }
    }
}
