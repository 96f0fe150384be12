using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Soldevo.RestServer.Contract;
using Xamarin.Forms;

namespace pelsalin
{
    /// <summary>
    /// Gives the HTTP clients for the server (registered by App); they share one handler, so the
    /// caller disposes a client without closing the connections.
    /// </summary>
    public class HttpClientFactory
    {
        private readonly HttpClientHandler _handler = new HttpClientHandler();

        /// <summary>
        /// A client on the stored ServerUri sending the stored token.
        /// </summary>
        public HttpClient GetClient()
        {
            var settings = DependencyService.Resolve<DataService>().LoadSettings();
            var client = createClient(settings.ServerUri);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", settings.Token);
            return client;
        }

        /// <summary>
        /// Asks the server at serverUri for a shop token; a success answers the token as text, a
        /// refusal the reason.
        /// </summary>
        public async Task<HttpResponseMessage> RequestToken(string serverUri, CreateShopTokenDto request)
        {
            using (var client = createClient(serverUri))
                return await client.PostAsJsonAsync("api/shop/token", request);
        }

        private HttpClient createClient(string serverUri)
        {
            // The routes are relative, so the address must end with '/' to keep its path.
            return new HttpClient(_handler, false) { BaseAddress = new Uri(serverUri.TrimEnd('/') + "/") };
        }
    }
}
