using System;
using System.IO;
using System.Threading;
using DataService;
using FormsLauncher;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace ZalleTo.Tests
{
    /// <summary>
    /// ZalleTo started once through the launcher's path (Forms stand-ins, services, App, API.init),
    /// against the stand-in server on a free port, with a fresh local store.
    /// </summary>
    public sealed class LauncherStart : IDisposable
    {
        readonly WebApplication server;
        readonly string folder = Path.Combine(Path.GetTempPath(), "zalleto-tests-" + Guid.NewGuid().ToString("N"));

        public LauncherStart()
        {
            Directory.CreateDirectory(folder);
            server = DataServer.Start(0, Path.Combine(folder, "dataservice.db"));
            Launcher.ApiEndpoint = DataServer.Url(server) + "/APIService.svc/rest/";
            Launcher.DataFolder = folder;
            Launcher.Start();
            // API.init is async void: its device registration is the last thing it awaits on the way.
            Until(() => Config.Get("anonUserId") != "");
        }

        /// <summary>Waits (at most 10 s) for what a background job leaves behind.</summary>
        public static void Until(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        /// <summary>One line typed into the editor (choice: the topic picked); returns the parser and what the web views got.</summary>
        public static CommandParser Type(string line, string choice, out string page)
        {
            var writer = new StringWriter();
            Launcher.Out = writer;
            CommandParser parser = Launcher.Type(line, new StringReader(choice));
            page = writer.ToString();
            return parser;
        }

        public void Dispose()
        {
            server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(folder, true);
        }
    }

    [CollectionDefinition("ZalleTo")]
    public class ZalleToCollection : ICollectionFixture<LauncherStart> { }
}
