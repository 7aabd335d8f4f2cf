/*
 * Order types searched through a request, checked for an existing name or code, listed in full,
 * named by id, and looked up by code.
 */
using Models;
using Models.ItemView;
using Models.Request;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IOrderTypeRepository : IRepository<OrderType>
    {
        /// <summary>
        /// total is out, so the caller need not initialise it.
        /// </summary>
        List<OrderType> Search(GetListOrderTypeRequest request, out int total);

        bool IsExistedName(string orderTypeName, string orderTypeCode, string orderTypeId, bool isUpdate);

        List<OrderType> GetAllOrderType();

        /// <summary>
        /// ResetCache returns a List&lt;OrderType&gt;, not void.
        /// </summary>
        List<OrderType> ResetCache();

        string GetName(string id);

        OrderType GetByCode(string code);
    }
}
