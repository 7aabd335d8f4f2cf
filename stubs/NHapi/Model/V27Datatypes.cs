// Stand-in for the nHapi library (HL7 v2), written for this project: the HL7 v2.7 datatypes the
// project reads or writes. Component numbers follow the v2.7 standard (0-based here).
using NHapi.Base.Model;
using NHapi.Base.Model.Primitive;

namespace NHapi.Model.V27.Datatype
{
    public class ST : AbstractPrimitive { }
    public class ID : AbstractPrimitive { }
    public class IS : AbstractPrimitive { }
    public class TX : AbstractPrimitive { }
    public class FT : AbstractPrimitive { }
    public class NM : AbstractPrimitive { }
    public class SI : AbstractPrimitive { }
    public class DTM : CommonDTM { }
    public class DT : CommonDT { }

    /// <summary>Hierarchic designator.</summary>
    public class HD : AbstractComposite
    {
        /// <summary>
        /// The composites here expose only the components listed. nHapi's datatype classes have an
        /// accessor for every component of the type, so any other component is reachable here only
        /// through the untyped node.
        /// </summary>
        public IS NamespaceID => Component<IS>(0);
        public ST UniversalID => Component<ST>(1);
        public ID UniversalIDType => Component<ID>(2);
    }

    /// <summary>Coded with exceptions.</summary>
    public class CWE : AbstractComposite
    {
        public ST Identifier => Component<ST>(0);
        public ST Text => Component<ST>(1);
        public ID NameOfCodingSystem => Component<ID>(2);
    }

    /// <summary>Extended composite ID with check digit.</summary>
    public class CX : AbstractComposite
    {
        public ST IDNumber => Component<ST>(0);
    }

    /// <summary>Entity identifier.</summary>
    public class EI : AbstractComposite
    {
        public ST EntityIdentifier => Component<ST>(0);
        public IS NamespaceID => Component<IS>(1);
    }

    /// <summary>Family name.</summary>
    public class FN : AbstractComposite
    {
        public ST Surname => Component<ST>(0);
    }

    /// <summary>Extended person name.</summary>
    public class XPN : AbstractComposite
    {
        public FN FamilyName => Component<FN>(0);
        public ST GivenName => Component<ST>(1);
    }

    /// <summary>Extended composite ID number and name for persons.</summary>
    public class XCN : AbstractComposite
    {
        public ST PersonIdentifier => Component<ST>(0);
        public FN FamilyName => Component<FN>(1);
        public ST GivenName => Component<ST>(2);
        public IS DegreeEgMD => Component<IS>(6);
    }

    /// <summary>Extended composite name and identification number for organizations.</summary>
    public class XON : AbstractComposite
    {
        public ST OrganizationName => Component<ST>(0);
    }

    /// <summary>Street address.</summary>
    public class SAD : AbstractComposite
    {
        public ST StreetOrMailingAddress => Component<ST>(0);
        public ST StreetName => Component<ST>(1);
    }

    /// <summary>Extended address.</summary>
    public class XAD : AbstractComposite
    {
        public SAD StreetAddress => Component<SAD>(0);
        public ST OtherDesignation => Component<ST>(1);
        public ST City => Component<ST>(2);
        public ST StateOrProvince => Component<ST>(3);
    }

    /// <summary>Extended telecommunication number.</summary>
    public class XTN : AbstractComposite
    {
        public ST TelephoneNumber => Component<ST>(0);
        public NM LocalNumber => Component<NM>(6);
    }

    /// <summary>Person location.</summary>
    public class PL : AbstractComposite
    {
        public HD PointOfCare => Component<HD>(0);
        public HD Room => Component<HD>(1);
        public HD Bed => Component<HD>(2);
        public HD Facility => Component<HD>(3);
    }

    /// <summary>Message type.</summary>
    public class MSG : AbstractComposite
    {
        public ID MessageCode => Component<ID>(0);
        public ID TriggerEvent => Component<ID>(1);
        public ID MessageStructure => Component<ID>(2);
    }

    /// <summary>Processing type.</summary>
    public class PT : AbstractComposite
    {
        public ID ProcessingID => Component<ID>(0);
        public ID ProcessingMode => Component<ID>(1);
    }

    /// <summary>Version identifier.</summary>
    public class VID : AbstractComposite
    {
        public ID VersionID => Component<ID>(0);
    }

    internal static class DataTypes
    {
        /// <summary>The view of a value whose type is named by OBX-2.</summary>
        internal static IType Create(string typeName, DataNode node)
        {
            switch (typeName)
            {
                case "CWE": return AbstractType.View<CWE>(node);
                case "CX": return AbstractType.View<CX>(node);
                case "EI": return AbstractType.View<EI>(node);
                case "XCN": return AbstractType.View<XCN>(node);
                case "DTM": return AbstractType.View<DTM>(node);
                case "DT": return AbstractType.View<DT>(node);
                case "NM": return AbstractType.View<NM>(node);
                case "TX": return AbstractType.View<TX>(node);
                case "FT": return AbstractType.View<FT>(node);
                case "ID": return AbstractType.View<ID>(node);
                case "IS": return AbstractType.View<IS>(node);
                default: return AbstractType.View<ST>(node);
            }
        }
    }
}
