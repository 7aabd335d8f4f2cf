/*
 * Stores a patient record with identity, contact, ward placement and health insurance fields, and
 * has helpers for moving data in and out. SetValue copies a PatientRequest onto the record field
 * by field. GetStringSex and GetStringPatientType turn the stored code strings into display
 * labels. The insurance dates are read back as local time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using Models.Request;

namespace Models
{
    public class Patient:MongoObject
    {
        public string PatientCode { get; set; }
        public string PatientsName { get; set; }
        public string PatientsUnsignedName { get; set; }
        public string PatientsSex { get; set; } //Utilities.Constants.GENDER
        public int YOB { get; set; }
        public DateTime? DOB { get; set; }
      
        public string CMND { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string Faculty { get; set; }
        public string Room { get; set; }
        public string SickBed { get; set; }
        public string PatientType { get; set; } //Utilities.Constants.PatientType
        public string PatientFrom { get; set; } //Utilities.Constants.PatientType
        //Bảo hiểm y tế
        public string BHYT { get; set; }
        /// <summary>
        /// With Local kind, the driver converts the stored UTC value back to local time when the
        /// document is read; ExpireDateBHYT works the same way.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ValidDateBHYT { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ExpireDateBHYT { get; set; }

        public bool IsElients { get; set; } = false;
        /// <summary>
        /// Overwrites only the listed fields from the request; PatientsUnsignedName, DOB,
        /// PatientFrom and IsElients keep the values the record already holds. A null request
        /// throws NullReferenceException.
        /// </summary>
        public void SetValue(PatientRequest patientRequest)
        {
            PatientCode = patientRequest.PatientCode;
            PatientsName = patientRequest.PatientsName;
            PatientsSex = patientRequest.PatientsSex;
            YOB = patientRequest.YOB;
            CMND = patientRequest.CMND;
            PhoneNo = patientRequest.PhoneNo;
            Email = patientRequest.Email;
            Address = patientRequest.Address;
            Faculty = patientRequest.Faculty;
            Room = patientRequest.Room;
            SickBed = patientRequest.SickBed;
            PatientType = patientRequest.PatientType;
            ////Bảo hiểm y tế
            BHYT = patientRequest.BHYT;
            ValidDateBHYT = patientRequest.ValidDateBHYT;
            ExpireDateBHYT = patientRequest.ExpireDateBHYT;
        }

        /// <summary>
        /// Only the exact string "1" gives "Nam"; every other value, null included, gives "Nữ".
        /// </summary>
        public string GetStringSex()
        {
            if (this.PatientsSex == "1")
                return "Nam";
            else
                return "Nữ";
        }

        /// <summary>
        /// Maps "0" to "Nội trú" and "1" to "Ngoại trú"; any other code, null included, returns an
        /// empty string and does not throw.
        /// </summary>
        public string GetStringPatientType()
        {
            switch (this.PatientType)
            {
                case "0":
                    return "Nội trú";

                case "1":
                    return "Ngoại trú";

                default:
                    return "";
            }
        }
        
    }
}
