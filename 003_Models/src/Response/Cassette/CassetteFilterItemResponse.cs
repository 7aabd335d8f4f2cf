/*
 * Describes one cassette row in filtered results, joining the cassette's own code and status with
 * its case study, patient, order type, current user, batch and storage details. The two id lists
 * start empty rather than null, so consumers can iterate them without a null check when the
 * producer adds nothing. The nested sectioning, embedding, decalcification and smearing data
 * objects stay null unless they are set.
 */
using System;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Response.Cassette
{
    public class CassetteFilterItemResponse
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string StudyId { get; set; }
        public CASESTUDY_STATUS Status { get; set; }
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string OrderTypeId { get; set; }
        public string OrderTypeName { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public DateTime? SpecimenExpectedDate { get; set; }
        public string CurrentUserId { get; set; }
        public string CurrentUserFullname { get; set; }
        public string CassetteBatchId { get; set; } //id lô
        public string CassetteBatchCode { get; set; }
        public DateTime? CassetteBatchCreatedDate { get; set; }
        public List<string> CassetteSlideIds { get; set; } = new List<string>();
        public List<string> BiomarkerOrderIds { get; set; } = new List<string>();
        public bool IsMissEmbed { get; set; }
        public SectioningData SectioningData { get; set; }
        public EmbeddingData EmbeddingData { get; set; }
        public DecalcificationData DecalcificationData { get; set; }
        public SmearingData SmearingData { get; set; }
        public bool IsFrozenSection { get; set; }
        public string FreezeSessionId { get; set; }
        public string SpecimenId { get; set; }
        public DateTime? ExpireStorageDate { get; set; }
        public string StorageCollectionId { get; set; }
        public bool IsPrintedLabel { get; set; }

    }
}
