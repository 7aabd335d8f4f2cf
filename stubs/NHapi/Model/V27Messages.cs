// Stand-in for the nHapi library (HL7 v2), written for this project: the HL7 v2.7 messages and
// groups the project reads or writes. Each constructor lists the message structure in order
// (name, required, repeating); the parser places incoming segments by it. Getters create a
// structure that is absent, as a builder needs; empty segments are not encoded.
using System.Collections.Generic;
using NHapi.Base.Model;
using NHapi.Model.V27.Group;
using NHapi.Model.V27.Segment;

namespace NHapi.Model.V27.Message
{
    /// <summary>General acknowledgment.</summary>
    public class ACK : AbstractMessage
    {
        public ACK()
        {
            // Segments added with AddGeneric, such as SFT and UAC, have no accessor here and keep
            // only untyped fields. nHapi's message classes give a typed getter for every segment
            // and group of the structure.
            Add<MSH>("MSH", true, false);
            AddGeneric("SFT", true);
            AddGeneric("UAC", false);
            Add<MSA>("MSA", true, false);
            Add<ERR>("ERR", false, true);
        }

        public MSH MSH => Get<MSH>("MSH");
        /// <summary>The MSA segment (message acknowledgment).</summary>
        public MSA MSA => Get<MSA>("MSA");
        public ERR GetERR() => Get<ERR>("ERR");
        public ERR GetERR(int rep) => Get<ERR>("ERR", rep);
        public int ERRRepetitionsUsed => Count("ERR");
    }

    /// <summary>ADT message (A01, and A04, A08, A13 that share its structure).</summary>
    public class ADT_A01 : AbstractMessage
    {
        public ADT_A01()
        {
            Add<MSH>("MSH", true, false);
            AddGeneric("SFT", true);
            AddGeneric("UAC", false);
            AddGeneric("EVN", false);
            Add<PID>("PID", true, false);
            AddGeneric("PD1", false);
            AddGeneric("ARV", true);
            AddGeneric("ROL", true);
            AddGeneric("NK1", true);
            Add<PV1>("PV1", true, false);
            AddGeneric("PV2", false);
            AddGeneric("ARV", true, "ARV2");
            AddGeneric("ROL", true, "ROL2");
            AddGeneric("DB1", true);
            Add<OBX>("OBX", false, true);
            AddGeneric("AL1", true);
            AddGeneric("DG1", true);
            AddGeneric("DRG", false);
            AddGenericGroup("PROCEDURE", false, true, "PR1", "ROL");
            AddGeneric("GT1", true);
            Add<ADT_A01_INSURANCE>("INSURANCE", false, true);
            AddGeneric("ACC", false);
            AddGeneric("UB1", false);
            AddGeneric("UB2", false);
            AddGeneric("PDA", false);
        }

        public MSH MSH => Get<MSH>("MSH");
        public PID PID => Get<PID>("PID");
        public PV1 PV1 => Get<PV1>("PV1");
        public ADT_A01_INSURANCE GetINSURANCE() => Get<ADT_A01_INSURANCE>("INSURANCE");
        public ADT_A01_INSURANCE GetINSURANCE(int rep) => Get<ADT_A01_INSURANCE>("INSURANCE", rep);
        public int INSURANCERepetitionsUsed => Count("INSURANCE");
    }

    /// <summary>Imaging order.</summary>
    public class OMI_O23 : AbstractMessage
    {
        public OMI_O23()
        {
            Add<MSH>("MSH", true, false);
            AddGeneric("SFT", true);
            AddGeneric("UAC", false);
            Add<NTE>("NTE", false, true);
            Add<OMI_O23_PATIENT>("PATIENT", false, false);
            Add<OMI_O23_ORDER>("ORDER", true, true);
        }

        public MSH MSH => Get<MSH>("MSH");
        public OMI_O23_PATIENT PATIENT => Get<OMI_O23_PATIENT>("PATIENT");
        public IEnumerable<OMI_O23_ORDER> ORDERs => All<OMI_O23_ORDER>("ORDER");
        public OMI_O23_ORDER GetORDER(int rep) => Get<OMI_O23_ORDER>("ORDER", rep);
        public int ORDERRepetitionsUsed => Count("ORDER");
    }

    /// <summary>Imaging order response.</summary>
    public class ORI_O24 : AbstractMessage
    {
        public ORI_O24()
        {
            Add<MSH>("MSH", true, false);
            Add<MSA>("MSA", true, false);
            Add<ERR>("ERR", false, true);
            AddGeneric("SFT", true);
            AddGeneric("UAC", false);
            Add<NTE>("NTE", false, true);
            Add<ORI_O24_RESPONSE>("RESPONSE", false, false);
        }

        public MSH MSH => Get<MSH>("MSH");
        /// <summary>The MSA segment (message acknowledgment).</summary>
        public MSA MSA => Get<MSA>("MSA");
        public ERR GetERR() => Get<ERR>("ERR");
        public ERR GetERR(int rep) => Get<ERR>("ERR", rep);
        public int ERRRepetitionsUsed => Count("ERR");
        public ORI_O24_RESPONSE RESPONSE => Get<ORI_O24_RESPONSE>("RESPONSE");
    }

    /// <summary>Unsolicited observation message.</summary>
    public class ORU_R01 : AbstractMessage
    {
        public ORU_R01()
        {
            Add<MSH>("MSH", true, false);
            AddGeneric("SFT", true);
            AddGeneric("UAC", false);
            Add<ORU_R01_PATIENT_RESULT>("PATIENT_RESULT", true, true);
            AddGeneric("DSC", false);
        }

        public MSH MSH => Get<MSH>("MSH");
        public ORU_R01_PATIENT_RESULT GetPATIENT_RESULT() => Get<ORU_R01_PATIENT_RESULT>("PATIENT_RESULT");
        public ORU_R01_PATIENT_RESULT GetPATIENT_RESULT(int rep) => Get<ORU_R01_PATIENT_RESULT>("PATIENT_RESULT", rep);
        public int PATIENT_RESULTRepetitionsUsed => Count("PATIENT_RESULT");
    }
}

namespace NHapi.Model.V27.Group
{
    public class ADT_A01_INSURANCE : AbstractGroup
    {
        public ADT_A01_INSURANCE()
        {
            Add<IN1>("IN1", true, false);
            AddGeneric("IN2", false);
            AddGeneric("IN3", true);
            AddGeneric("ROL", true);
        }

        public IN1 IN1 => Get<IN1>("IN1");
    }

    public class OMI_O23_PATIENT : AbstractGroup
    {
        public OMI_O23_PATIENT()
        {
            Add<PID>("PID", true, false);
            AddGeneric("PD1", false);
            Add<PRT>("PRT", false, true);
            Add<NTE>("NTE", false, true);
            AddGeneric("NK1", true);
            Add<OMI_O23_PATIENT_VISIT>("PATIENT_VISIT", false, false);
            Add<OMI_O23_INSURANCE>("INSURANCE", false, true);
            AddGeneric("GT1", false);
            AddGeneric("AL1", true);
        }

        public PID PID => Get<PID>("PID");
        public OMI_O23_PATIENT_VISIT PATIENT_VISIT => Get<OMI_O23_PATIENT_VISIT>("PATIENT_VISIT");
        public OMI_O23_INSURANCE GetINSURANCE() => Get<OMI_O23_INSURANCE>("INSURANCE");
        public OMI_O23_INSURANCE GetINSURANCE(int rep) => Get<OMI_O23_INSURANCE>("INSURANCE", rep);
        public int INSURANCERepetitionsUsed => Count("INSURANCE");
    }

    public class OMI_O23_PATIENT_VISIT : AbstractGroup
    {
        public OMI_O23_PATIENT_VISIT()
        {
            Add<PV1>("PV1", true, false);
            AddGeneric("PV2", false);
            Add<PRT>("PRT", false, true);
        }

        public PV1 PV1 => Get<PV1>("PV1");
    }

    public class OMI_O23_INSURANCE : AbstractGroup
    {
        public OMI_O23_INSURANCE()
        {
            Add<IN1>("IN1", true, false);
            AddGeneric("IN2", false);
            AddGeneric("IN3", false);
        }

        public IN1 IN1 => Get<IN1>("IN1");
    }

    public class OMI_O23_ORDER : AbstractGroup
    {
        public OMI_O23_ORDER()
        {
            Add<ORC>("ORC", true, false);
            AddGeneric("PRT", true);
            AddGenericGroup("TIMING", false, true, "TQ1", "TQ2");
            Add<OBR>("OBR", false, false);
            AddGeneric("PRT", true, "PRT2");
            Add<NTE>("NTE", false, true);
            AddGeneric("CTD", false);
            AddGeneric("DG1", true);
            Add<OMI_O23_OBSERVATION>("OBSERVATION", false, true);
            AddGeneric("IPC", true);
        }

        public ORC ORC => Get<ORC>("ORC");
        public OBR OBR => Get<OBR>("OBR");
        public NTE GetNTE(int rep) => Get<NTE>("NTE", rep);
        public int NTERepetitionsUsed => Count("NTE");
        public OMI_O23_OBSERVATION GetOBSERVATION(int rep) => Get<OMI_O23_OBSERVATION>("OBSERVATION", rep);
        public int OBSERVATIONRepetitionsUsed => Count("OBSERVATION");
    }

    public class OMI_O23_OBSERVATION : AbstractGroup
    {
        public OMI_O23_OBSERVATION()
        {
            Add<OBX>("OBX", true, false);
            AddGeneric("PRT", true);
            Add<NTE>("NTE", false, true);
        }

        public OBX OBX => Get<OBX>("OBX");
    }

    public class ORI_O24_RESPONSE : AbstractGroup
    {
        public ORI_O24_RESPONSE()
        {
            AddGenericGroup("PATIENT", false, false, "PID");
            Add<ORI_O24_ORDER>("ORDER", true, true);
        }

        public ORI_O24_ORDER GetORDER(int rep) => Get<ORI_O24_ORDER>("ORDER", rep);
        public int ORDERRepetitionsUsed => Count("ORDER");
        public ORI_O24_ORDER AddORDER() => AddNew<ORI_O24_ORDER>("ORDER");
    }

    public class ORI_O24_ORDER : AbstractGroup
    {
        public ORI_O24_ORDER()
        {
            Add<ORC>("ORC", true, false);
            AddGenericGroup("TIMING", false, true, "TQ1", "TQ2");
            Add<OBR>("OBR", false, false);
            AddGeneric("IPC", true);
        }

        public ORC ORC => Get<ORC>("ORC");
        public OBR OBR => Get<OBR>("OBR");
    }

    public class ORU_R01_PATIENT_RESULT : AbstractGroup
    {
        public ORU_R01_PATIENT_RESULT()
        {
            Add<ORU_R01_PATIENT>("PATIENT", false, false);
            Add<ORU_R01_ORDER_OBSERVATION>("ORDER_OBSERVATION", true, true);
        }

        public ORU_R01_PATIENT PATIENT => Get<ORU_R01_PATIENT>("PATIENT");
        public ORU_R01_ORDER_OBSERVATION GetORDER_OBSERVATION() => Get<ORU_R01_ORDER_OBSERVATION>("ORDER_OBSERVATION");
        public ORU_R01_ORDER_OBSERVATION GetORDER_OBSERVATION(int rep) => Get<ORU_R01_ORDER_OBSERVATION>("ORDER_OBSERVATION", rep);
        public int ORDER_OBSERVATIONRepetitionsUsed => Count("ORDER_OBSERVATION");
    }

    public class ORU_R01_PATIENT : AbstractGroup
    {
        public ORU_R01_PATIENT()
        {
            Add<PID>("PID", true, false);
            AddGeneric("PD1", false);
            Add<PRT>("PRT", false, true);
            Add<NTE>("NTE", false, true);
            AddGeneric("NK1", true);
            Add<ORU_R01_VISIT>("VISIT", false, false);
        }

        public PID PID => Get<PID>("PID");
        public ORU_R01_VISIT VISIT => Get<ORU_R01_VISIT>("VISIT");
    }

    public class ORU_R01_VISIT : AbstractGroup
    {
        public ORU_R01_VISIT()
        {
            Add<PV1>("PV1", true, false);
            AddGeneric("PV2", false);
            Add<PRT>("PRT", false, true);
        }

        public PV1 PV1 => Get<PV1>("PV1");
    }

    public class ORU_R01_ORDER_OBSERVATION : AbstractGroup
    {
        public ORU_R01_ORDER_OBSERVATION()
        {
            Add<ORC>("ORC", false, false);
            Add<OBR>("OBR", true, false);
            Add<NTE>("NTE", false, true);
            Add<PRT>("PRT", false, true);
            AddGenericGroup("TIMING_QTY", false, true, "TQ1", "TQ2");
            AddGeneric("CTD", false);
            Add<ORU_R01_OBSERVATION>("OBSERVATION", false, true);
            AddGeneric("FT1", true);
            AddGeneric("CTI", true);
            AddGenericGroup("SPECIMEN", false, true, "SPM", "OBX");
        }

        public ORC ORC => Get<ORC>("ORC");
        public OBR OBR => Get<OBR>("OBR");
        public NTE GetNTE(int rep) => Get<NTE>("NTE", rep);
        public int NTERepetitionsUsed => Count("NTE");
        public PRT GetPRT(int rep) => Get<PRT>("PRT", rep);
        public int PRTRepetitionsUsed => Count("PRT");
        public ORU_R01_OBSERVATION GetOBSERVATION(int rep) => Get<ORU_R01_OBSERVATION>("OBSERVATION", rep);
        public int OBSERVATIONRepetitionsUsed => Count("OBSERVATION");
    }

    public class ORU_R01_OBSERVATION : AbstractGroup
    {
        public ORU_R01_OBSERVATION()
        {
            Add<OBX>("OBX", true, false);
            Add<PRT>("PRT", false, true);
            Add<NTE>("NTE", false, true);
        }

        public OBX OBX => Get<OBX>("OBX");
        public NTE GetNTE(int rep) => Get<NTE>("NTE", rep);
        public int NTERepetitionsUsed => Count("NTE");
    }
}
