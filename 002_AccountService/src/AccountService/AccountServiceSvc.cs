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

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class CheckUserAccountRequest
    {
        [MessageBodyMemberAttribute(Name = "CheckUserAccount", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckUserAccountRequestBody Body;

        public CheckUserAccountRequest()
        {
        }

        public CheckUserAccountRequest(CheckUserAccountRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class CheckUserAccountRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;

        public CheckUserAccountRequestBody()
        {
        }

        public CheckUserAccountRequestBody(string systemId, string paramJson)
        {
            this.systemId = systemId;
            this.paramJson = paramJson;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class CheckUserAccountResponse
    {
        [MessageBodyMemberAttribute(Name = "CheckUserAccountResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckUserAccountResponseBody Body;

        public CheckUserAccountResponse()
        {
        }

        public CheckUserAccountResponse(CheckUserAccountResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class CheckUserAccountResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string CheckUserAccountResult;

        public CheckUserAccountResponseBody()
        {
        }

        public CheckUserAccountResponseBody(string CheckUserAccountResult)
        {
            this.CheckUserAccountResult = CheckUserAccountResult;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class CheckUserAccountExistedRequest
    {
        [MessageBodyMemberAttribute(Name = "CheckUserAccountExisted", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckUserAccountExistedRequestBody Body;

        public CheckUserAccountExistedRequest()
        {
        }

        public CheckUserAccountExistedRequest(CheckUserAccountExistedRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class CheckUserAccountExistedRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;

        public CheckUserAccountExistedRequestBody()
        {
        }

        public CheckUserAccountExistedRequestBody(string systemId, string paramJson)
        {
            this.systemId = systemId;
            this.paramJson = paramJson;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class CheckUserAccountExistedResponse
    {
        [MessageBodyMemberAttribute(Name = "CheckUserAccountExistedResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckUserAccountExistedResponseBody Body;

        public CheckUserAccountExistedResponse()
        {
        }

        public CheckUserAccountExistedResponse(CheckUserAccountExistedResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class CheckUserAccountExistedResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string CheckUserAccountExistedResult;

        public CheckUserAccountExistedResponseBody()
        {
        }

        public CheckUserAccountExistedResponseBody(string CheckUserAccountExistedResult)
        {
            this.CheckUserAccountExistedResult = CheckUserAccountExistedResult;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class RegisterAccountRequest
    {
        [MessageBodyMemberAttribute(Name = "RegisterAccount", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterAccountRequestBody Body;

        public RegisterAccountRequest()
        {
        }

        public RegisterAccountRequest(RegisterAccountRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class RegisterAccountRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string encKey;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 2)]
        public string encAccountInfo;

        public RegisterAccountRequestBody()
        {
        }

        public RegisterAccountRequestBody(string systemId, string encKey, string encAccountInfo)
        {
            this.systemId = systemId;
            this.encKey = encKey;
            this.encAccountInfo = encAccountInfo;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class RegisterAccountResponse
    {
        [MessageBodyMemberAttribute(Name = "RegisterAccountResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterAccountResponseBody Body;

        public RegisterAccountResponse()
        {
        }

        public RegisterAccountResponse(RegisterAccountResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class RegisterAccountResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string RegisterAccountResult;

        public RegisterAccountResponseBody()
        {
        }

        public RegisterAccountResponseBody(string RegisterAccountResult)
        {
            this.RegisterAccountResult = RegisterAccountResult;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class RegisterSystemRequest
    {
        [MessageBodyMemberAttribute(Name = "RegisterSystem", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterSystemRequestBody Body;

        public RegisterSystemRequest()
        {
        }

        public RegisterSystemRequest(RegisterSystemRequestBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class RegisterSystemRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string usernameStr;

        public RegisterSystemRequestBody()
        {
        }

        public RegisterSystemRequestBody(string systemId, string usernameStr)
        {
            this.systemId = systemId;
            this.usernameStr = usernameStr;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(IsWrapped = false)]
    public class RegisterSystemResponse
    {
        [MessageBodyMemberAttribute(Name = "RegisterSystemResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterSystemResponseBody Body;

        public RegisterSystemResponse()
        {
        }

        public RegisterSystemResponse(RegisterSystemResponseBody Body)
        {
            this.Body = Body;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class RegisterSystemResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string RegisterSystemResult;

        public RegisterSystemResponseBody()
        {
        }

        public RegisterSystemResponseBody(string RegisterSystemResult)
        {
            this.RegisterSystemResult = RegisterSystemResult;
        }
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class RegisterAccountSystemRequest
    {
        [MessageBodyMemberAttribute(Name = "RegisterAccountSystem", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterAccountSystemRequestBody Body;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class RegisterAccountSystemResponse
    {
        [MessageBodyMemberAttribute(Name = "RegisterAccountSystemResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public RegisterAccountSystemResponseBody Body;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class UnregisterAccountSystemRequest
    {
        [MessageBodyMemberAttribute(Name = "UnregisterAccountSystem", Namespace = "http://tempuri.org/", Order = 0)]
        public UnregisterAccountSystemRequestBody Body;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class UnregisterAccountSystemResponse
    {
        [MessageBodyMemberAttribute(Name = "UnregisterAccountSystemResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public UnregisterAccountSystemResponseBody Body;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class UpdateUserInfoRequest
    {
        [MessageBodyMemberAttribute(Name = "UpdateUserInfo", Namespace = "http://tempuri.org/", Order = 0)]
        public UpdateUserInfoRequestBody Body;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class UpdateUserInfoResponse
    {
        [MessageBodyMemberAttribute(Name = "UpdateUserInfoResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public UpdateUserInfoResponseBody Body;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class HelloWorldRequest
    {
        [MessageBodyMemberAttribute(Name = "HelloWorld", Namespace = "http://tempuri.org/", Order = 0)]
        public HelloWorldRequestBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class HelloWorldRequestBody
    {
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class HelloWorldResponse
    {
        [MessageBodyMemberAttribute(Name = "HelloWorldResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public HelloWorldResponseBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class HelloWorldResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string HelloWorldResult;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class SyncAccountRequest
    {
        [MessageBodyMemberAttribute(Name = "SyncAccount", Namespace = "http://tempuri.org/", Order = 0)]
        public SyncAccountRequestBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class SyncAccountRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class SyncAccountResponse
    {
        [MessageBodyMemberAttribute(Name = "SyncAccountResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public SyncAccountResponseBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class SyncAccountResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string SyncAccountResult;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class GetAccountsInfoRequest
    {
        [MessageBodyMemberAttribute(Name = "GetAccountsInfo", Namespace = "http://tempuri.org/", Order = 0)]
        public GetAccountsInfoRequestBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class GetAccountsInfoRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class GetAccountsInfoResponse
    {
        [MessageBodyMemberAttribute(Name = "GetAccountsInfoResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public GetAccountsInfoResponseBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class GetAccountsInfoResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string GetAccountsInfoResult;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class GetLoginUserIdRequest
    {
        [MessageBodyMemberAttribute(Name = "GetLoginUserId", Namespace = "http://tempuri.org/", Order = 0)]
        public GetLoginUserIdRequestBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class GetLoginUserIdRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class GetLoginUserIdResponse
    {
        [MessageBodyMemberAttribute(Name = "GetLoginUserIdResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public GetLoginUserIdResponseBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class GetLoginUserIdResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string GetLoginUserIdResult;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class CheckUserAccountMD5Request
    {
        [MessageBodyMemberAttribute(Name = "CheckUserAccountMD5", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckUserAccountMD5RequestBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class CheckUserAccountMD5RequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class CheckUserAccountMD5Response
    {
        [MessageBodyMemberAttribute(Name = "CheckUserAccountMD5Response", Namespace = "http://tempuri.org/", Order = 0)]
        public CheckUserAccountMD5ResponseBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class CheckUserAccountMD5ResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string CheckUserAccountMD5Result;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class SetLockAccountRequest
    {
        [MessageBodyMemberAttribute(Name = "SetLockAccount", Namespace = "http://tempuri.org/", Order = 0)]
        public SetLockAccountRequestBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class SetLockAccountRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class SetLockAccountResponse
    {
        [MessageBodyMemberAttribute(Name = "SetLockAccountResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public SetLockAccountResponseBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class SetLockAccountResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string SetLockAccountResult;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class ChangeUserPasswordRequest
    {
        [MessageBodyMemberAttribute(Name = "ChangeUserPassword", Namespace = "http://tempuri.org/", Order = 0)]
        public ChangeUserPasswordRequestBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class ChangeUserPasswordRequestBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string systemId;

        [DataMemberAttribute(EmitDefaultValue = false, Order = 1)]
        public string paramJson;
    }

    [MessageContractAttribute(IsWrapped = false)]
    public class ChangeUserPasswordResponse
    {
        [MessageBodyMemberAttribute(Name = "ChangeUserPasswordResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public ChangeUserPasswordResponseBody Body;
    }

    [DataContractAttribute(Namespace = "http://tempuri.org/")]
    public class ChangeUserPasswordResponseBody
    {
        [DataMemberAttribute(EmitDefaultValue = false, Order = 0)]
        public string ChangeUserPasswordResult;
    }
}
