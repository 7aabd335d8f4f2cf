// Stand-in for the nHapi library (HL7 v2), written for this project: the HL7 v2.8 and v2.3.1
// date types that LinqExtensionMethod converts.
using NHapi.Base.Model;
using NHapi.Base.Model.Primitive;

namespace NHapi.Model.V28.Datatype
{
    public class DTM : CommonDTM { }
    public class DT : CommonDT { }
}

namespace NHapi.Model.V231.Datatype
{
    public class DT : CommonDT { }

    /// <summary>Time stamp: time of an event ^ degree of precision.</summary>
    public class TS : AbstractComposite
    {
        public CommonDTM TimeOfAnEvent => Component<CommonDTM>(0);
    }
}
