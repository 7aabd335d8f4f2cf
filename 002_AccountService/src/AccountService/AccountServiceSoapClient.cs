using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace AccountService
{
    /// <summary>
    /// SOAP 1.1 client of the account directory; built from AppSettings.AccountServiceUrl.
    /// </summary>
    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [DebuggerStepThrough()]
    public class AccountServiceSoapClient : ClientBase<AccountServiceSoap>, AccountServiceSoap
    {
        public AccountServiceSoapClient(Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public Task<bool> PingAsync()
        {
            return base.Channel.PingAsync();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<HelloWorldResponse> AccountServiceSoap.HelloWorldAsync(HelloWorldRequest request)
        {
            return base.Channel.HelloWorldAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<SyncAccountResponse> AccountServiceSoap.SyncAccountAsync(SyncAccountRequest request)
        {
            return base.Channel.SyncAccountAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<GetAccountsInfoResponse> AccountServiceSoap.GetAccountsInfoAsync(GetAccountsInfoRequest request)
        {
            return base.Channel.GetAccountsInfoAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<RegisterAccountResponse> AccountServiceSoap.RegisterAccountAsync(RegisterAccountRequest request)
        {
            return base.Channel.RegisterAccountAsync(request);
        }

        public Task<RegisterAccountResponse> RegisterAccountAsync(string systemId, string encKey, string encAccountInfo)
        {
            RegisterAccountRequest inValue = new RegisterAccountRequest(new RegisterAccountRequestBody(systemId, encKey, encAccountInfo));
            return ((AccountServiceSoap)(this)).RegisterAccountAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<GetLoginUserIdResponse> AccountServiceSoap.GetLoginUserIdAsync(GetLoginUserIdRequest request)
        {
            return base.Channel.GetLoginUserIdAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<CheckUserAccountResponse> AccountServiceSoap.CheckUserAccountAsync(CheckUserAccountRequest request)
        {
            return base.Channel.CheckUserAccountAsync(request);
        }

        public Task<CheckUserAccountResponse> CheckUserAccountAsync(string systemId, string paramJson)
        {
            CheckUserAccountRequest inValue = new CheckUserAccountRequest(new CheckUserAccountRequestBody(systemId, paramJson));
            return ((AccountServiceSoap)(this)).CheckUserAccountAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<CheckUserAccountMD5Response> AccountServiceSoap.CheckUserAccountMD5Async(CheckUserAccountMD5Request request)
        {
            return base.Channel.CheckUserAccountMD5Async(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<CheckUserAccountExistedResponse> AccountServiceSoap.CheckUserAccountExistedAsync(CheckUserAccountExistedRequest request)
        {
            return base.Channel.CheckUserAccountExistedAsync(request);
        }

        public Task<CheckUserAccountExistedResponse> CheckUserAccountExistedAsync(string systemId, string paramJson)
        {
            CheckUserAccountExistedRequest inValue = new CheckUserAccountExistedRequest(new CheckUserAccountExistedRequestBody(systemId, paramJson));
            return ((AccountServiceSoap)(this)).CheckUserAccountExistedAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<SetLockAccountResponse> AccountServiceSoap.SetLockAccountAsync(SetLockAccountRequest request)
        {
            return base.Channel.SetLockAccountAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<ChangeUserPasswordResponse> AccountServiceSoap.ChangeUserPasswordAsync(ChangeUserPasswordRequest request)
        {
            return base.Channel.ChangeUserPasswordAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<RegisterSystemResponse> AccountServiceSoap.RegisterSystemAsync(RegisterSystemRequest request)
        {
            return base.Channel.RegisterSystemAsync(request);
        }

        public Task<RegisterSystemResponse> RegisterSystemAsync(string systemId, string usernameStr)
        {
            RegisterSystemRequest inValue = new RegisterSystemRequest(new RegisterSystemRequestBody(systemId, usernameStr));
            return ((AccountServiceSoap)(this)).RegisterSystemAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<RegisterAccountSystemResponse> AccountServiceSoap.RegisterAccountSystemAsync(RegisterAccountSystemRequest request)
        {
            return base.Channel.RegisterAccountSystemAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<UnregisterAccountSystemResponse> AccountServiceSoap.UnregisterAccountSystemAsync(UnregisterAccountSystemRequest request)
        {
            return base.Channel.UnregisterAccountSystemAsync(request);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Task<UpdateUserInfoResponse> AccountServiceSoap.UpdateUserInfoAsync(UpdateUserInfoRequest request)
        {
            return base.Channel.UpdateUserInfoAsync(request);
        }
    }
}
