using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading;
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
        private readonly TokenRenewal _renewal;

        public HttpClientFactory()
        {
            _renewal = new TokenRenewal(this, _handler);
        }

        /// <summary>
        /// A client on the stored ServerUri sending the stored token.
        /// </summary>
        public HttpClient GetClient()
        {
            var settings = DependencyService.Resolve<DataService>().LoadSettings();
            var client = createClient(settings.ServerUri, _renewal);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", settings.Token);
            return client;
        }

        /// <summary>
        /// Asks the server at serverUri for a shop token; a success answers the token as text, a
        /// refusal the reason.
        /// </summary>
        public async Task<HttpResponseMessage> RequestToken(string serverUri, CreateShopTokenDto request)
        {
            using (var client = createClient(serverUri, _handler))
                return await client.PostAsJsonAsync("api/shop/token", request);
        }

        private static HttpClient createClient(string serverUri, HttpMessageHandler handler)
        {
            // The routes are relative, so the address must end with '/' to keep its path.
            return new HttpClient(handler, false) { BaseAddress = new Uri(serverUri.TrimEnd('/') + "/") };
        }

        /// <summary>
        /// The server forgets its tokens (e.g. on a restart): a request answered 401 gets a new
        /// token for the stored settings, which is stored, and is sent once more with it.
        /// </summary>
        private class TokenRenewal : DelegatingHandler
        {
            private readonly HttpClientFactory _factory;

            public TokenRenewal(HttpClientFactory factory, HttpMessageHandler innerHandler) : base(innerHandler)
            {
                _factory = factory;
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken);
                if (response.StatusCode != HttpStatusCode.Unauthorized)
                    return response;

                var data = DependencyService.Resolve<DataService>();
                var settings = data.LoadSettings();
                using (var tokenResponse = await _factory.RequestToken(settings.ServerUri, new CreateShopTokenDto { DeviceId = settings.DeviceId, AccountingPartnerId = settings.AccountingPartnerId, ApiKey = settings.ApiKey, ApiSecret = settings.ApiSecret }))
                {
                    if (!tokenResponse.IsSuccessStatusCode)
                        return response;
                    settings.Token = await tokenResponse.Content.ReadAsStringAsync();
                }
                data.SaveSettings(settings);

                response.Dispose();
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", settings.Token);
                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
