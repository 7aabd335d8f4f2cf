using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    /// <summary>
    /// Technicians, looked up by code or name.
    /// </summary>
    public interface ITechnicianRepository : IRepository<Technician>
    {
        Technician GetByHisCode(string code);
        Technician GetByName(string name);
        /// <summary>
        /// total is passed by ref and assigned by every implementation.
        /// </summary>
        List<Technician> SearchByName(string name, int take, int skip, ref int total, string sortField, string sortDir);
    }
}
