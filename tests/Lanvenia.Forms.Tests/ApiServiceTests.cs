using System;
using System.Threading.Tasks;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xunit;

namespace Lanvenia.Forms.Tests
{
    /// <summary>
    /// Joining the collection makes the fixture's server listen on UrlApi before these tests run.
    /// </summary>
    [Collection("App")]
    public class ApiServiceTests
    {
        private const string UrlApi = ServerFixture.UrlApi;
        private readonly ApiService _api = new ApiService();

        [Fact]
        public async Task ConnectionIsTrueOnlyWhereTheAddressAnswers()
        {
            Assert.True(await _api.CheckConnectionAsync("http://localhost:5080"));
            // The test expects nothing to answer on port 9, so the check must give false instead
            // of throwing.
            Assert.False(await _api.CheckConnectionAsync("http://localhost:9"));
        }

        [Fact]
        public async Task ARefusalIsNoSuccessAndCarriesTheServersText()
        {
            var token = await _api.GetTokenAsync(UrlApi, "Account", "/CreateToken", new TokenRequest { Username = AppSession.Operario, Password = "otra" });
            Assert.False(token.IsSuccess);
            Assert.Null(token.Result);

            // The server refuses a code that has no stock, and its message names that code, so
            // Message must carry it.
            var salida = await _api.Post(UrlApi, "api", "/Salidas/PostSalidaPT", new SalidaPTAPP { Codigo = "NO-EXISTE", Tipo = "Materia Prima", Email = AppSession.Operario, Cantidad = 1 });
            Assert.False(salida.IsSuccess);
            Assert.Contains("NO-EXISTE", salida.Message);

            // "OTRO" matches none of the four search codes, so the server falls through to its
            // BadRequest branch.
            var registros = await _api.PostRegistros(UrlApi, "api", "/Registros/PostRegistros", new RegistroConsulta { Email = AppSession.Operario, FechaIngreso = DateTime.Today, TipodeBusqueda = "OTRO" });
            Assert.False(registros.IsSuccess);
            Assert.Null(registros.Result);
        }
    }
}
