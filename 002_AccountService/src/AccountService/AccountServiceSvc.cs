using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace AccountService
{
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class RegisterAccountSystemRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string usernameStr;

        public RegisterAccountSystemRequestBody()
        {
        }

public RegisterAccountSystemRequestBody(string systemId, string usernameStr)
        {
            this.systemId = systemId;
            this.usernameStr = usernameStr;
        }
    }
    
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class RegisterAccountSystemResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string RegisterAccountSystemResult;

        public RegisterAccountSystemResponseBody()
        {
        }

public RegisterAccountSystemResponseBody(string RegisterAccountSystemResult)
        {
            this.RegisterAccountSystemResult = RegisterAccountSystemResult;
        }
    }
    
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class UnregisterAccountSystemRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string usernameStr;

        public UnregisterAccountSystemRequestBody()
        {
        }

public UnregisterAccountSystemRequestBody(string systemId, string usernameStr)
        {
            this.systemId = systemId;
            this.usernameStr = usernameStr;
        }
    }
    
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class UnregisterAccountSystemResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string UnregisterAccountSystemResult;

        public UnregisterAccountSystemResponseBody()
        {
        }

public UnregisterAccountSystemResponseBody(string UnregisterAccountSystemResult)
        {
            this.UnregisterAccountSystemResult = UnregisterAccountSystemResult;
        }
    }
    
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class UpdateUserInfoRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string encKey;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string encUserInfo;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 3)]
        public string base64Avatar;

        public UpdateUserInfoRequestBody()
        {
        }

public UpdateUserInfoRequestBody(string systemId, string encKey, string encUserInfo, string base64Avatar)
        {
            this.systemId = systemId;
            this.encKey = encKey;
            this.encUserInfo = encUserInfo;
            this.base64Avatar = base64Avatar;
        }
    }
    
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class UpdateUserInfoResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string UpdateUserInfoResult;

        public UpdateUserInfoResponseBody()
        {
        }

public UpdateUserInfoResponseBody(string UpdateUserInfoResult)
        {
            this.UpdateUserInfoResult = UpdateUserInfoResult;
        }
    }
}
