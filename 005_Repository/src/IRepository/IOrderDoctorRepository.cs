/*
 * Order doctors looked up by HIS code or by name, or searched by name with paging and sorting.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IOrderDoctorRepository : IRepository<OrderDoctor>
    {
        OrderDoctor GetByHisCode(string code);
        OrderDoctor GetByName(string name);
        /// <summary>
        /// total is an out parameter, so it needs no value before the call.
        /// </summary>
        List<OrderDoctor> SearchByName(string name, int take, int skip, out int total, string sortField, string sortDir);
    }
}
