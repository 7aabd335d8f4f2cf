/*
 * Contract for checking a case study share and generating its link for a user.
 */
#region


#endregion

namespace DPSApi.Helper
{
    public interface IShareCaseStudyService
    {
        void CheckAndGenLinkShare(string userId, string caseStudy);
    }
}
