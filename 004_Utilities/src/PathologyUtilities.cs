using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static Utilities.Constants;

namespace Utilities
{
    public static class PathologyUtilities
    {
        /// <summary>
        /// The regular order of the workflow steps.
        /// </summary>
        private static readonly CASESTUDY_STATUS[] RegularSteps =
        {
            CASESTUDY_STATUS.NONE,
            CASESTUDY_STATUS.ACCEPTED,
            CASESTUDY_STATUS.PHAU_TICH,
            CASESTUDY_STATUS.DANG_PHAU_TICH,
            CASESTUDY_STATUS.CASSETTE_COMPLETE,
            CASESTUDY_STATUS.CASSETTE_ASSIGN,
            CASESTUDY_STATUS.IN,
            CASESTUDY_STATUS.PREPROCESSED,
            CASESTUDY_STATUS.PROCESSED,
            CASESTUDY_STATUS.CASSETTE_BEING_SCANNED,
            CASESTUDY_STATUS.CASSETTE_BEING_SECTIONED,
            CASESTUDY_STATUS.WAIT_MOVE_TRAY,
            CASESTUDY_STATUS.ON_TRAY,
            CASESTUDY_STATUS.READY_STORAGED,
            CASESTUDY_STATUS.STORAGED,
            CASESTUDY_STATUS.COMPLETED,
        };

        /// <summary>
        /// Tissue processing and embedding steps, which frozen sections skip.
        /// </summary>
        private static readonly CASESTUDY_STATUS[] ProcessingSteps =
        {
            CASESTUDY_STATUS.CASSETTE_COMPLETE,
            CASESTUDY_STATUS.CASSETTE_ASSIGN,
            CASESTUDY_STATUS.IN,
            CASESTUDY_STATUS.PREPROCESSED,
            CASESTUDY_STATUS.PROCESSED,
        };

        /// <summary>
        /// The step after the given one for the technique; a status outside the regular order, or
        /// the last step, is returned unchanged.
        /// </summary>
        public static CASESTUDY_STATUS GetRegularNextStatus(PathologyTechnique technique, CASESTUDY_STATUS status)
        {
            int index = Array.IndexOf(RegularSteps, status);
            if (index < 0)
            {
                return status;
            }
            bool skipProcessing = technique == PathologyTechnique.CRYOSECTION_HISTOLOGY || technique == PathologyTechnique.FS;
            for (int i = index + 1; i < RegularSteps.Length; i++)
            {
                if (skipProcessing && ProcessingSteps.Contains(RegularSteps[i]))
                {
                    continue;
                }
                return RegularSteps[i];
            }
            return status;
        }

        /// <summary>
        /// Case studies and specimens follow the same regular order as cassettes.
        /// </summary>
        public static CASESTUDY_STATUS GetObjectRegularNextStatus(PathologyTechnique technique, CASESTUDY_STATUS status, PathologyObject pathologyObject)
        {
            return GetRegularNextStatus(technique, status);
        }

        /// <summary>
        /// Splits a specimen code such as "000042.24" (order.year, maybe with a prefix before the
        /// order) into its parts; a part not found is empty.
        /// </summary>
        public static Dictionary<PATHOLOGY_CODE_FIELD, string> GetDataSort(string code)
        {
            var result = new Dictionary<PATHOLOGY_CODE_FIELD, string>()
            {
                { PATHOLOGY_CODE_FIELD.SPECIMEN_ORDER, "" },
                { PATHOLOGY_CODE_FIELD.YEAR, "" },
            };
            if (string.IsNullOrEmpty(code))
            {
                return result;
            }
            Match match = Regex.Match(code, @"(\d+)\.(\d+)");
            if (match.Success)
            {
                result[PATHOLOGY_CODE_FIELD.SPECIMEN_ORDER] = match.Groups[1].Value;
                result[PATHOLOGY_CODE_FIELD.YEAR] = match.Groups[2].Value;
            }
            return result;
        }
    }
}
