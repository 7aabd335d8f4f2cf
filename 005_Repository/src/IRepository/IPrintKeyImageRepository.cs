/*
 * Print key images fetched by case study, alone or together with a key image id.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IPrintKeyImageRepository : IRepository<PrintKeyImage>
    {
        List<PrintKeyImage> GetByCaseStudyId(string casestudyId);
        PrintKeyImage GetByCaseStudyIdAndKeyImage(string caseStudyId, string keyImageId);
    }
}
