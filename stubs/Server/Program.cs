// Stand-in for the app's servers: hosts the loyalty RPC, Bybe, AgeChecker, the wallet-pass generator and the web pages.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TalsafenServer
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// The app with every route; URL from appsettings.json "Urls", --urls or ASPNETCORE_URLS.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            var dataFile = Path.Combine(AppContext.BaseDirectory, builder.Configuration["DataFile"] ?? "data.json");
            builder.Services.AddSingleton(new Store(dataFile));
            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();
            Loyalty.Map(app, store);
            Partners.Map(app, store);
            return app;
        }

        /// <summary>
        /// Starts a server on url (port 0 picks a free one); BaseUrl(app) gives the bound address.
        /// </summary>
        public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0")
        {
            var app = Build(new[] { "--urls", url });
            await app.StartAsync();
            return app;
        }

        public static string BaseUrl(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
    }
}
