/*
 * Specimen codes requested, cancelled or processed for a given PathologyTechnique.
 */
using Models;
using Utilities;

namespace Repository.IRepository
{
    public interface ISpecimentCodeRequestRepository: IRepository<SpecimentCodeRequest>
    {
        /// <summary>
        /// The code is returned as a string, and the same string is then passed to
        /// CancelSpecimentCode or ProcessSpecimentCode.
        /// </summary>
        string RequestSpecimentCode(Constants.PathologyTechnique pathology);

        void CancelSpecimentCode(Constants.PathologyTechnique pathology, string code);

        void ProcessSpecimentCode(Constants.PathologyTechnique pathology, string code);
    }
}
