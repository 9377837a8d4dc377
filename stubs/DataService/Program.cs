// Stand-in for the apps' web service: the DataSvc SOAP service Syvilin calls and the APIService
// REST service ZalleTo calls, as one small server on 127.0.0.1 keeping its data in SQLite.
// Start: dotnet run --project stubs/DataService -- --Port 5080 --Database dataservice.db
// Syvilin: string resource DataSvcUrl = http://127.0.0.1:5080/DataSvc.svc
// ZalleTo: ISettings "APISvcEndpoint" = http://127.0.0.1:5080/APIService.svc/rest/
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DataService
{
    public static class DataServer
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>Starts the server in this process (port 0: a free one); Url gives its address.</summary>
        public static WebApplication Start(int port, string database)
        {
            WebApplication app = Build(new[] { "--Port", port.ToString(), "--Database", database });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static string Url(WebApplication app)
        {
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            int port = builder.Configuration.GetValue("Port", 5080);
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            Store store = new Store(builder.Configuration.GetValue("Database", "dataservice.db"));
            WebApplication app = builder.Build();
            Accounts accounts = new Accounts(store);
            Soap.Map(app, store, accounts);
            Rest.Map(app, store, accounts);
            return app;
        }
    }
}
