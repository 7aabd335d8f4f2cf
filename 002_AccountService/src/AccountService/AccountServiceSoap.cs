namespace AccountService {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.3")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AccountService.AccountServiceSoap")]
    public interface AccountServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/HelloWorld", ReplyAction="*")]
        System.Threading.Tasks.Task<HelloWorldResponse> HelloWorldAsync(HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Ping", ReplyAction="*")]
        System.Threading.Tasks.Task<bool> PingAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SyncAccount", ReplyAction="*")]
        System.Threading.Tasks.Task<SyncAccountResponse> SyncAccountAsync(SyncAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetAccountsInfo", ReplyAction="*")]
        System.Threading.Tasks.Task<GetAccountsInfoResponse> GetAccountsInfoAsync(GetAccountsInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RegisterAccount", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterAccountResponse> RegisterAccountAsync(RegisterAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLoginUserId", ReplyAction="*")]
        System.Threading.Tasks.Task<GetLoginUserIdResponse> GetLoginUserIdAsync(GetLoginUserIdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CheckUserAccount", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckUserAccountResponse> CheckUserAccountAsync(CheckUserAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CheckUserAccountMD5", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckUserAccountMD5Response> CheckUserAccountMD5Async(CheckUserAccountMD5Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CheckUserAccountExisted", ReplyAction="*")]
        System.Threading.Tasks.Task<CheckUserAccountExistedResponse> CheckUserAccountExistedAsync(CheckUserAccountExistedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SetLockAccount", ReplyAction="*")]
        System.Threading.Tasks.Task<SetLockAccountResponse> SetLockAccountAsync(SetLockAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ChangeUserPassword", ReplyAction="*")]
        System.Threading.Tasks.Task<ChangeUserPasswordResponse> ChangeUserPasswordAsync(ChangeUserPasswordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RegisterSystem", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterSystemResponse> RegisterSystemAsync(RegisterSystemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/RegisterAccountSystem", ReplyAction="*")]
        System.Threading.Tasks.Task<RegisterAccountSystemResponse> RegisterAccountSystemAsync(RegisterAccountSystemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UnregisterAccountSystem", ReplyAction="*")]
        System.Threading.Tasks.Task<UnregisterAccountSystemResponse> UnregisterAccountSystemAsync(UnregisterAccountSystemRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UpdateUserInfo", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateUserInfoResponse> UpdateUserInfoAsync(UpdateUserInfoRequest request);
    }
}
