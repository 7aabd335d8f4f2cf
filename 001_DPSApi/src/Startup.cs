/*
 * Wires the API: log4net from log4net.config beside the binaries, AppSettings from the AppSetting
 * section, controllers, memory cache, a singleton database context, every repository found by
 * naming convention, and then the scoped services. Configure runs database migrations first, then
 * places the JWT middleware between routing and endpoints so it runs on each routed request before
 * the endpoint.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using AccountService;
using DPSApi.Helper;
using DPSApi.Helpers;
using Helpers;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Models.Common;
using MongoDBMigrations;
using Repository;
using Service.Authen;

namespace DPSApi
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            // Falls back to the executing assembly when there is no entry assembly.
            XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()), new FileInfo(Path.Combine(System.AppContext.BaseDirectory, "log4net.config")));
            services.Configure<AppSettings>(Configuration.GetSection("AppSetting"));
            // The controllers answer an invalid body themselves, with Ok(new Result(ModelState)).
            services.AddControllers().ConfigureApiBehaviorOptions(options => options.SuppressModelStateInvalidFilter = true);
            services.AddMemoryCache();
            services.AddHttpContextAccessor();
            services.AddSingleton<ApplicationInstance>();

            // One context for the whole app lifetime, built from AppSettings.
            services.AddSingleton<IDatabaseContext>(sp => new DatabaseContext(sp.GetRequiredService<IOptions<AppSettings>>()));
            // Every repository under its interface (IXRepository for XRepository).
            foreach (var type in typeof(DatabaseContext).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.Name.EndsWith("Repository")))
            {
                // Only an interface named exactly "I" plus the class name counts. A repository
                // without one is not registered, and its other interfaces are never registered.
                var contract = type.GetInterfaces().FirstOrDefault(i => i.Name == "I" + type.Name);
                if (contract != null)
                {
                    // Transient, so each resolve gets a new repository sharing the singleton
                    // context.
                    services.AddTransient(contract, type);
                }
            }
            // Each scope gets its own SOAP client, built with a plain BasicHttpBinding and the
            // configured URL.
            services.AddScoped<AccountServiceSoap>(sp => new AccountServiceSoapClient(new BasicHttpBinding(), new EndpointAddress(sp.GetRequiredService<IOptions<AppSettings>>().Value.AccountServiceUrl)));
            services.AddScoped<IMSAAuthenService, ELRONEXAuthenService>();
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<IUserSettingService, UserSettingService>();
            services.AddScoped<IShareCaseStudyService, ShareCaseStudyService>();
            services.AddScoped<ILogService, LogService>();
            services.AddScoped<IHL7HelperService, HL7HelperService>();
            // A typed client: the factory supplies Speech2TextService with its HttpClient.
            services.AddHttpClient<ISpeech2TextService, Speech2TextService>();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // Runs once at startup, before any request is routed.
            MigrationRunner.Run(app.ApplicationServices.GetRequiredService<IDatabaseContext>().Database, typeof(Startup).Assembly);
            app.UseRouting();
            app.UseMiddleware<JwtMiddleware>();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
