/*
 * Static checks for user-entered strings: email via the DataAnnotations attribute, ten-digit phone
 * numbers, 9- or 12-digit identity numbers, and object ids by length or against a constant.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Utilities.Extension;

namespace Utilities
{
	public class ValidationObject
    {
        public static bool ValidEmail(string email)
        {
            var emailAttribute = new EmailAddressAttribute();

            return emailAttribute.IsValid(email);
        }

        public static bool ValidPhoneNumber(string number)
        {
            // Needs exactly ten characters, a leading 0 then nine digits: "0912345678" passes,
            // "9123456780" fails.
            if(string.IsNullOrWhiteSpace(number))
            {
                return false;
            }
            else if(number.Length != 10)
            {
                return false;
            }    

            Regex phonePattern = new Regex(@"^(0[0-9]{9})$");

            Match phoneMatch = phonePattern.Match(number);

            if (phoneMatch.Success)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts exactly 9 or 12 characters; because the length is fixed first, the unanchored
        /// pattern can only match when every character is a digit.
        /// </summary>
        public static bool ValidCMND(string CMND)
        {
            if(!string.IsNullOrWhiteSpace(CMND))
            {
                bool isCMNDProper = false;              // 9 digit
                bool isCitizenIdentityProper_V1 = false;    // 12 digit
                if(CMND.Length == 9)
                {
                    Regex cmnd = new Regex(@"[0-9]{9}");
                    Match cmndMatch = cmnd.Match(CMND);
                    isCMNDProper = cmndMatch.Success;
                }
                if(CMND.Length == 12)
                {
                    Regex citizenID = new Regex(@"[0-9]{12}");
                    Match citizenIDMatch = citizenID.Match(CMND);

                    isCitizenIdentityProper_V1 = citizenIDMatch.Success;
                }

                return isCMNDProper || isCitizenIdentityProper_V1;
            }
            return false;
        }

        /// <summary>
        /// Only null, whitespace and length are checked: any 24-character string that is not all
        /// whitespace passes.
        /// </summary>
        public static bool ValidObjectId(string objectId)
        {
            if(string.IsNullOrWhiteSpace(objectId) || objectId.Length != 24)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rejects null, empty and the Constants.OBJECT_ID_EMPTY value; length and characters are
        /// not checked here.
        /// </summary>
        public static bool ValidNonZeroObjectId(string objectId)
        {
            if(objectId.IsNullOrEmpty())
            {
                return false;
            }
            else if(objectId == Constants.OBJECT_ID_EMPTY)
            {
                return false;
            }

            return true;
        }
    }
}
