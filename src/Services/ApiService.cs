/*
 * Each public call joins its prefixes and controller into a relative address and goes through
 * SendAsync. SendAsync uses a fresh HttpClient per call, sends a GET when the body is null and
 * otherwise POSTs the body as JSON. List calls pass the answer through ListAsync, which parses the
 * body into a List of T in the untyped Result only on success. The token and owner calls use Typed
 * instead, and Post hands back the raw answer unparsed.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Lanvenia.Forms.Models;
using Newtonsoft.Json;

namespace Lanvenia.Forms.Services
{
    /// <summary>
    /// Speaks JSON to the web service. A call that fails, or gets a status other than success,
    /// answers IsSuccess false with the error or the body as Message; a successful one keeps the
    /// body as Message.
    /// </summary>
    public class ApiService : IApiService
    {
        /// <summary>
        /// Any answer, error statuses included, counts as reachable; only HttpRequestException
        /// gives false, so a timeout's TaskCanceledException is not caught here.
        /// </summary>
        public async Task<bool> CheckConnectionAsync(string url)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    await client.GetAsync(url);
                    return true;
                }
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        public async Task<Response<TokenResponse>> GetTokenAsync(string urlBase, string servicePrefix, string controller, TokenRequest request) =>
            Typed<TokenResponse>(await SendAsync(urlBase, servicePrefix + controller, request));

        public async Task<Response<OwnerResponse>> GetOwnerByEmailAsync(string urlBase, string servicePrefix, string controller, string tokenType, string accessToken, string email) =>
            Typed<OwnerResponse>(await SendAsync(urlBase, servicePrefix + controller, new { Email = email }, new AuthenticationHeaderValue(tokenType, accessToken)));

        /// <summary>
        /// The only call that joins three parts, and it passes a null body, so SendAsync sends it
        /// as a GET.
        /// </summary>
        public Task<Response> GetList<T>(string urlBase, string prefix, string servicePrefix, string controller) =>
            ListAsync<T>(urlBase, prefix + servicePrefix + controller, null);

        public Task<Response> GetListInventarioMateriaPrima<T>(string urlBase, string servicePrefix, string controller, string email) =>
            ListAsync<T>(urlBase, servicePrefix + controller, new { Email = email });

        public Task<Response> GetListInventarioProductosTerminados<T>(string urlBase, string servicePrefix, string controller, string email) =>
            ListAsync<T>(urlBase, servicePrefix + controller, new { Email = email });

        public Task<Response> Post<T>(string urlBase, string servicePrefix, string controller, T model) =>
            SendAsync(urlBase, servicePrefix + controller, model);

        /// <summary>
        /// The three record searches post the whole RegistroConsulta and differ only in the element
        /// type their list is parsed into.
        /// </summary>
        public Task<Response> PostRegistros(string urlBase, string servicePrefix, string controller, RegistroConsulta consulta) =>
            ListAsync<SalidaPTAPP>(urlBase, servicePrefix + controller, consulta);

        public Task<Response> PostRegistrosEntradaProductoterminado(string urlBase, string servicePrefix, string controller, RegistroConsulta consulta) =>
            ListAsync<ProductoTerminado>(urlBase, servicePrefix + controller, consulta);

        public Task<Response> PostRegistrosEntradamteriaprima(string urlBase, string servicePrefix, string controller, RegistroConsulta consulta) =>
            ListAsync<MateriaPrima>(urlBase, servicePrefix + controller, consulta);

        private static async Task<Response> ListAsync<T>(string urlBase, string url, object body)
        {
            var response = await SendAsync(urlBase, url, body);
            if (response.IsSuccess)
            {
                // This parse runs outside SendAsync's catch, so a success body that is not a JSON
                // array throws to the caller; a body of null leaves Result null.
                response.Result = JsonConvert.DeserializeObject<List<T>>(response.Message);
            }
            return response;
        }

        /// <summary>
        /// On failure Result is default, which is null for these class types, and Message keeps the
        /// error text.
        /// </summary>
        private static Response<T> Typed<T>(Response response) => new Response<T>
        {
            IsSuccess = response.IsSuccess,
            Message = response.Message,
            Result = response.IsSuccess ? JsonConvert.DeserializeObject<T>(response.Message) : default(T)
        };

        /// <summary>
        /// Sends a GET when there is no body, else a POST of the body as JSON.
        /// </summary>
        private static async Task<Response> SendAsync(string urlBase, string url, object body, AuthenticationHeaderValue authorization = null)
        {
            try
            {
                // Joining follows Uri rules: a base whose path lacks a trailing slash loses its
                // last segment, and a url starting with a slash replaces the base's whole path.
                using (var client = new HttpClient { BaseAddress = new Uri(urlBase) })
                {
                    // Only the owner lookup passes a header; null leaves the new client without
                    // one.
                    client.DefaultRequestHeaders.Authorization = authorization;
                    var response = body == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                    // The body is read whatever the status, so a failed status still returns the
                    // server's text.
                    return new Response
                    {
                        IsSuccess = response.IsSuccessStatusCode,
                        Message = await response.Content.ReadAsStringAsync()
                    };
                }
            }
            catch (Exception ex)
            {
                // This also catches a malformed urlBase, since new Uri runs inside the try.
                return new Response { IsSuccess = false, Message = ex.Message };
            }
        }
    }
}
