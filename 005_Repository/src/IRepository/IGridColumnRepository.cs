/*
 * Grid column layout looked up by GridType.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface IGridColumnRepository: IRepository<GridColumn>
    {
        GridColumn GetByType(Constants.GridType type);
    }
}
