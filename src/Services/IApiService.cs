using System.Threading.Tasks;
using Lanvenia.Forms.Models;

namespace Lanvenia.Forms.Services
{
    /// <summary>
    /// Calls to the web service. Each address is the base address, then the prefixes, then the
    /// controller, as the caller passes them. The list calls put a List of the type asked for in
    /// Result.
    /// </summary>
    public interface IApiService
    {
        Task<bool> CheckConnectionAsync(string url);

        Task<Response<TokenResponse>> GetTokenAsync(string urlBase, string servicePrefix, string controller, TokenRequest request);

        Task<Response<OwnerResponse>> GetOwnerByEmailAsync(string urlBase, string servicePrefix, string controller, string tokenType, string accessToken, string email);

        Task<Response> GetList<T>(string urlBase, string prefix, string servicePrefix, string controller);

        Task<Response> GetListInventarioMateriaPrima<T>(string urlBase, string servicePrefix, string controller, string email);

        Task<Response> GetListInventarioProductosTerminados<T>(string urlBase, string servicePrefix, string controller, string email);

        Task<Response> Post<T>(string urlBase, string servicePrefix, string controller, T model);

        Task<Response> PostRegistros(string urlBase, string servicePrefix, string controller, RegistroConsulta consulta);

        Task<Response> PostRegistrosEntradaProductoterminado(string urlBase, string servicePrefix, string controller, RegistroConsulta consulta);

        Task<Response> PostRegistrosEntradamteriaprima(string urlBase, string servicePrefix, string controller, RegistroConsulta consulta);
    }
}
