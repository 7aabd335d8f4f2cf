// Stand-in for the account directory sign-in service (AppSettings.AccountServiceUrl), for
// development and tests only. It answers the SOAP 1.1 operations that AccountServiceSoapClient
// calls (CheckUserAccount, CheckUserAccountExisted, RegisterAccount, RegisterSystem, Ping,
// HelloWorld) on 127.0.0.1:5081/AccountService.asmx and keeps its accounts in memory: the ones in
// appsettings.json (jdoe, password "jdoe@123") and those it is given by RegisterAccount. It holds
// the other halves of the program's key pairs and uses the program's own Utilities for RSA and
// MD5 (TripleDESDecrypt below undoes Utilities.TripleDESEncrypt): passwords and RegisterAccount's
// key arrive RSA-encrypted with ELRONEXPublicKeyXML; account ids and emails go back RSA-encrypted
// for PrivateKeyXML.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var app = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory }).Build();
var config = app.Configuration.GetSection("AccountServer");
string systemId = config["SystemId"];
string privateKey = config["ELRONEXPrivateKeyXML"];
string clientPublicKey = config["ClientPublicKeyXML"];
var accounts = new ConcurrentDictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
foreach (var account in config.GetSection("Accounts").GetChildren())
{
    accounts[account["Username"]] = new JObject
    {
        ["accountId"] = account["Id"],
        ["username"] = account["Username"],
        ["email"] = account["Email"],
        ["password"] = Utilities.Utilities.GetMd5Hash(account["Password"]),
        ["phoneNo"] = account["PhoneNo"]
    };
}

XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
XNamespace tns = "http://tempuri.org/";

string ForClient(string text)
{
    var encrypted = "";
    Utilities.Utilities.RSAEncrypt(clientPublicKey, text, ref encrypted);
    return encrypted;
}

string TripleDESDecrypt(string cipherText, string key)
{
    using var des = TripleDES.Create();
    des.Key = MD5.HashData(Encoding.UTF8.GetBytes(key));
    des.Mode = CipherMode.ECB;
    des.Padding = PaddingMode.PKCS7;
    var data = Convert.FromBase64String(cipherText);
    return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
}

string Answer(int code, string message, object data = null)
{
    var result = data == null ? new JObject() : JObject.FromObject(data);
    result["code"] = code;
    result["message"] = message;
    return result.ToString(Formatting.None);
}

string CheckUserAccount(JObject param)
{
    var password = "";
    if (!accounts.TryGetValue((string)param["username"] ?? "", out var account))
        return Answer(1, "Account does not exist");
    if (!Utilities.Utilities.RSADecrypt(privateKey, (string)param["password"], ref password)
        || Utilities.Utilities.GetMd5Hash(password) != (string)account["password"])
        return Answer(2, "Wrong password");
    return Answer(0, "OK", new { id = ForClient((string)account["accountId"]) });
}

string CheckUserAccountExisted(JObject param)
{
    if (!accounts.TryGetValue((string)param["username"] ?? "", out var account))
        return Answer(1, "Account does not exist");
    return Answer(0, "OK", new { id = ForClient((string)account["accountId"]), email = ForClient((string)account["email"] ?? "") });
}

string RegisterAccount(string encKey, string encAccountInfo)
{
    var key = "";
    if (!Utilities.Utilities.RSADecrypt(privateKey, encKey, ref key))
        return Answer(4, "Invalid key");
    var account = JObject.Parse(TripleDESDecrypt(encAccountInfo, key));
    var username = (string)account["username"];
    if (string.IsNullOrWhiteSpace(username) || !accounts.TryAdd(username, account))
        return Answer(2, "Account already exists");
    return Answer(0, "OK", new { accountId = ForClient((string)account["accountId"]) });
}

app.MapPost("/AccountService.asmx", async (HttpContext context) =>
{
    var envelope = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
    var operation = envelope.Root.Element(soap + "Body").Elements().First();
    string Arg(string name) => (string)operation.Element(tns + name);
    var name = operation.Name.LocalName;
    string result;
    if (name == "Ping")
        result = "true";
    else if (name == "HelloWorld")
        result = "Hello World";
    else if (Arg("systemId") != systemId)
        result = Answer(5, "Unknown system");
    else if (name == "CheckUserAccount")
        result = CheckUserAccount(JObject.Parse(Arg("paramJson")));
    else if (name == "CheckUserAccountExisted")
        result = CheckUserAccountExisted(JObject.Parse(Arg("paramJson")));
    else if (name == "RegisterAccount")
        result = RegisterAccount(Arg("encKey"), Arg("encAccountInfo"));
    else if (name == "RegisterSystem")
        result = accounts.ContainsKey(Arg("usernameStr") ?? "") ? Answer(0, "OK") : Answer(1, "Account does not exist");
    else
        result = null;
    var body = result == null
        ? new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unsupported operation " + name))
        : new XElement(tns + (name + "Response"), new XElement(tns + (name + "Result"), result));
    context.Response.StatusCode = result == null ? 500 : 200;
    context.Response.ContentType = "text/xml; charset=utf-8";
    await context.Response.WriteAsync(new XDocument(new XElement(soap + "Envelope",
        new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", body))).ToString());
});

app.Run();
