// Stand-in for the nHapi library (HL7 v2), written for this project: the HL7 v2.7 segments the
// project reads or writes, with named accessors at the standard field numbers (1-based).
// Any other field is reachable through AbstractSegment.GetField<T>(field, rep).
using NHapi.Base.Model;
using NHapi.Model.V27.Datatype;

namespace NHapi.Model.V27.Segment
{
    /// <summary>Message header.</summary>
    public class MSH : AbstractSegment
    {
        public MSH()
        {
            FieldSeparator.Value = "|";
            EncodingCharacters.Value = "^~\\&";
        }

        public ST FieldSeparator => GetField<ST>(1);
        public ST EncodingCharacters => GetField<ST>(2);
        public HD SendingApplication => GetField<HD>(3);
        public HD SendingFacility => GetField<HD>(4);
        public HD ReceivingApplication => GetField<HD>(5);
        public HD ReceivingFacility => GetField<HD>(6);
        public DTM DateTimeOfMessage => GetField<DTM>(7);
        public MSG MessageType => GetField<MSG>(9);
        public ST MessageControlID => GetField<ST>(10);
        public PT ProcessingID => GetField<PT>(11);
        public VID VersionID => GetField<VID>(12);
        public ID AcceptAcknowledgmentType => GetField<ID>(15);
        public ID ApplicationAcknowledgmentType => GetField<ID>(16);
        public ID CountryCode => GetField<ID>(17);
        public ID GetCharacterSet(int rep) => GetField<ID>(18, rep);
    }

    /// <summary>Message acknowledgment.</summary>
    public class MSA : AbstractSegment
    {
        public ID AcknowledgmentCode => GetField<ID>(1);
        public ST MessageControlID => GetField<ST>(2);
    }

    /// <summary>Error.</summary>
    public class ERR : AbstractSegment
    {
        public CWE HL7ErrorCode => GetField<CWE>(3);
        public ID Severity => GetField<ID>(4);
        public CWE ApplicationErrorCode => GetField<CWE>(5);
        public TX DiagnosticInformation => GetField<TX>(7);
    }

    /// <summary>Patient identification.</summary>
    public class PID : AbstractSegment
    {
        public SI SetIDPID => GetField<SI>(1);
        public CX GetPatientIdentifierList(int rep) => GetField<CX>(3, rep);
        public XPN GetPatientName(int rep) => GetField<XPN>(5, rep);
        public DTM DateTimeOfBirth => GetField<DTM>(7);
        public CWE AdministrativeSex => GetField<CWE>(8);
        public XAD GetPatientAddress(int rep) => GetField<XAD>(11, rep);
        public XAD[] GetPatientAddress() => GetFieldReps<XAD>(11);
        public XTN GetPhoneNumberHome(int rep) => GetField<XTN>(13, rep);
        public XTN GetPhoneNumberBusiness(int rep) => GetField<XTN>(14, rep);
        public XTN GetPatientTelecommunicationInformation(int rep) => GetField<XTN>(40, rep);
    }

    /// <summary>Patient visit.</summary>
    public class PV1 : AbstractSegment
    {
        public CWE PatientClass => GetField<CWE>(2);
        public PL AssignedPatientLocation => GetField<PL>(3);
        public CX VisitNumber => GetField<CX>(19);
    }

    /// <summary>Insurance.</summary>
    public class IN1 : AbstractSegment
    {
        public CWE HealthPlanID => GetField<CWE>(2);
        public DT PlanEffectiveDate => GetField<DT>(12);
        public DT PlanExpirationDate => GetField<DT>(13);
    }

    /// <summary>Common order.</summary>
    public class ORC : AbstractSegment
    {
        public ID OrderControl => GetField<ID>(1);
        public EI PlacerOrderNumber => GetField<EI>(2);
        public EI FillerOrderNumber => GetField<EI>(3);
        public ID OrderStatus => GetField<ID>(5);
        public DTM DateTimeOfTransaction => GetField<DTM>(9);
        public XCN GetOrderingProvider(int rep) => GetField<XCN>(12, rep);
        public PL EntererSLocation => GetField<PL>(13);
        public DTM OrderEffectiveDateTime => GetField<DTM>(15);
        public XON GetOrderingFacilityName(int rep) => GetField<XON>(21, rep);
        public DTM FillerSExpectedAvailabilityDateTime => GetField<DTM>(27);
        public CWE OrderType => GetField<CWE>(29);
    }

    /// <summary>Observation request.</summary>
    public class OBR : AbstractSegment
    {
        public SI SetIDOBR => GetField<SI>(1);
        public EI PlacerOrderNumber => GetField<EI>(2);
        public EI FillerOrderNumber => GetField<EI>(3);
        public CWE UniversalServiceIdentifier => GetField<CWE>(4);
        public DTM ObservationDateTime => GetField<DTM>(7);
        public ST RelevantClinicalInformation => GetField<ST>(13);
        public ST SpecimenSource => GetField<ST>(15);
        public XCN GetOrderingProvider(int rep) => GetField<XCN>(16, rep);
        public ST PlacerField1 => GetField<ST>(18);
        public ST PlacerField2 => GetField<ST>(19);
        public ST FillerField1 => GetField<ST>(20);
        public ST FillerField2 => GetField<ST>(21);
        public DTM ResultsRptStatusChngDateTime => GetField<DTM>(22);
        public ID DiagnosticServSectID => GetField<ID>(24);
        public ID ResultStatus => GetField<ID>(25);
    }

    /// <summary>Observation/result.</summary>
    public class OBX : AbstractSegment
    {
        public SI SetIDOBX => GetField<SI>(1);
        public ID ValueType => GetField<ID>(2);
        public CWE ObservationIdentifier => GetField<CWE>(3);
        public ID ObservationResultStatus => GetField<ID>(11);
        public DTM DateTimeOfTheObservation => GetField<DTM>(14);

        /// <summary>OBX-5; its Data is typed by OBX-2 (CWE, TX, ST...).</summary>
        public Varies GetObservationValue(int rep)
        {
            // Unlike nHapi, whose pipe parser types OBX-5 once while parsing a segment, this stub
            // types it lazily. It installs a resolver only when the value has none, and that
            // resolver reads OBX-2 when it runs, so a value type set after this call still counts.
            var value = GetField<Varies>(5, rep);
            if (value.Resolve == null)
            {
                value.Resolve = node => DataTypes.Create(ValueType.Value, node);
            }
            return value;
        }
    }

    /// <summary>Participation information.</summary>
    public class PRT : AbstractSegment
    {
        public CWE Participation => GetField<CWE>(4);
        public XCN GetParticipationPerson(int rep) => GetField<XCN>(5, rep);
    }

    /// <summary>Notes and comments.</summary>
    public class NTE : AbstractSegment
    {
        public SI SetIDNTE => GetField<SI>(1);
        public FT GetComment(int rep) => GetField<FT>(3, rep);
    }
}
