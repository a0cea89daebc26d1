extern alias WebApi;

using System;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Device;
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lanvenia.Forms.Tests
{
    /// <summary>
    /// The web service stand-in on the address that App.xaml names, for every test of the
    /// collection.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// Same host and port as WebApi's DefaultUrl: Build falls back to it because these
        /// arguments set no "urls" value, unless ASPNETCORE_URLS supplies one.
        /// </summary>
        public const string UrlApi = "http://localhost:5080/";
        /// <summary>
        /// The command-line argument only lowers logging to warnings, and WebApi:: picks the type
        /// from the assembly under that alias.
        /// </summary>
        private readonly WebApplication _server = WebApi::WebApi.Server.Build(new[] { "--Logging:LogLevel:Default=Warning" });

        /// <summary>
        /// Waiting here means the server is listening before the first test of the collection sends
        /// a request.
        /// </summary>
        public ServerFixture() => _server.StartAsync().GetAwaiter().GetResult();

        public void Dispose() => _server.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Any class marked [Collection("App")] shares one ServerFixture, made before its first test
    /// and disposed after its last.
    /// </summary>
    [CollectionDefinition("App")]
    public sealed class AppCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// The real App on the phone stand-in, driven by the texts a person sees.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public const string Propietario = "propietario@lanvenia.com";
        public const string Operario = "operario@lanvenia.com";
        public const string Password = "Lanvenia123";
        private readonly Phone _phone = new Phone();

        /// <summary>
        /// IsRemembered is set before Start, so the app already reads the cleared value when it
        /// starts; pass false to keep what an earlier session stored.
        /// </summary>
        public AppSession(bool signedOut = true)
        {
            if (signedOut)
            {
                Settings.IsRemembered = false;
            }
            Start();
        }

        public string Screen { get; private set; }

        /// <summary>
        /// For example, after SignIn this must read "== PanelControl".
        /// </summary>
        public string Page => Screen.Split('\n')[0];

        public void Start()
        {
            _phone.Start();
            // Errors are the messages that Program.cs prints after "!!"; any of them at start
            // fails the test.
            Assert.Empty(_phone.Errors);
            Screen = _phone.Screen();
        }

        public string Do(string line)
        {
            Screen = _phone.Input(line);
            // A screen that carries the "!! " mark fails the step that produced it.
            Assert.DoesNotContain("!! ", Screen);
            return Screen;
        }

        /// <summary>
        /// The first numbered line that holds the text.
        /// </summary>
        public string Line(string text) => Screen.Split('\n').First(l => l.Contains(text) && l.Length > 4 && char.IsDigit(l[2]));

        /// <summary>
        /// Line takes the first line whose third character is a digit and that holds the text; its
        /// first four characters, trimmed, are the number sent, and First throws when no line
        /// matches.
        /// </summary>
        public void Tap(string text) => Do(Line(text).Substring(0, 4).Trim());

        /// <summary>
        /// The line's number, a space, then the value, as one input line.
        /// </summary>
        public void Type(string field, string value) => Do(Line(field).Substring(0, 4).Trim() + " " + value);

        public void SignIn(string email)
        {
            Type("«Email»", email);
            Type("«Contraseña»", Password);
            Tap("[Ingresar]");
            // A successful sign-in must land on PanelControl; any other page fails here.
            Assert.StartsWith("== PanelControl", Screen);
        }

        /// <summary>
        /// Opens a section of the panel with the account given.
        /// </summary>
        public static AppSession OpenSection(string section, string email = Propietario)
        {
            var app = new AppSession();
            app.SignIn(email);
            // A section of the panel is found by the line that holds "| " followed by its name.
            app.Tap("| " + section);
            return app;
        }

        public void Dispose() => _phone.Dispose();

        /// <summary>
        /// Asks the server directly, as the owner, for one inventory and returns the entry with the
        /// code given, or null when there is none.
        /// </summary>
        public static async Task<InventarioPt> Stock(bool materiaPrima, string codigo)
        {
            var api = new ApiService();
            var response = materiaPrima
                ? await api.GetListInventarioMateriaPrima<InventarioPt>(ServerFixture.UrlApi, "api", "/MateriaPrimas/GetListInventarioMateriaPrima", Propietario)
                : await api.GetListInventarioProductosTerminados<InventarioPt>(ServerFixture.UrlApi, "api", "/ProductoTerminadoes/GetListInventarioProductosTerminados", Propietario);
            // The cast requires Result to hold a List<InventarioPt>; anything else throws here.
            return ((System.Collections.Generic.List<InventarioPt>)response.Result).FirstOrDefault(i => i.Codigo == codigo);
        }

        /// <summary>
        /// Posts straight to the server with no screen involved, for setting up data a test then
        /// looks for in the app.
        /// </summary>
        public static Task<Response> Post<T>(string controller, T model) => new ApiService().Post(ServerFixture.UrlApi, "api", controller, model);
    }
}
