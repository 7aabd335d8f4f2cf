// Signs a user in through ELRONEXAuthenService (wired as the API wires it) against the account
// directory stand-in, and prints the JWT that the API accepts, or null. From the repository root,
// with the stand-ins started:  dotnet run examples/Login.cs -- jdoe jdoe@123
#:project ../001_DPSApi/DPSApi.csproj
#:property PublishAot=false
using System;
using System.IO;
using DPSApi;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Service.Authen;

var configuration = new ConfigurationBuilder().AddJsonFile(Path.GetFullPath("001_DPSApi/appsettings.json")).Build();
var services = new ServiceCollection();
new Startup(configuration).ConfigureServices(services);
using var scope = services.BuildServiceProvider().CreateScope();
var token = await scope.ServiceProvider.GetRequiredService<IMSAAuthenService>().Login(args[0], args[1]);
Console.WriteLine(token?.Value ?? "null");
