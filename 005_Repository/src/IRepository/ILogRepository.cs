using Models;
using Models.ItemView;
using Models.Request;
using System.Collections.Generic;

namespace Repository.IRepository
{
    /// <summary>
    /// Log store. It returns case, annotation and admin views.
    /// </summary>
    public interface ILogRepository : IRepository<LogObject>
    {
        List<CasestudyLogItem> GetCasestudyLogByCasestudyId(string casestudyId);
        List<AnnotationLogItem> GetAnnotationLogBySlideId(string slideId);
        /// <summary>
        /// Admin log is paged through a ref count.
        /// </summary>
        List<LogObject> GetAdminLog(LogRequest request, ref int total);
    }
}
