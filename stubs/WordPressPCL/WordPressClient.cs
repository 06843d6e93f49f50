// Stand-in for the WordPressPCL REST client: WordPressClient with the calls the app makes, over HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WordPressPCL.Models;
using WordPressPCL.Utility;

namespace WordPressPCL
{
    public class WordPressClient
    {
        private readonly HttpClient _http;
        private string _token;

        public WordPressClient(string baseUrl, string defaultPath)
        {
            _http = new HttpClient { BaseAddress = new Uri(baseUrl) };
            Posts = new Endpoint<Post>(this, defaultPath + "posts");
            ZenlariaReports = new Endpoint<ZenlariaReport>(this, defaultPath + "zenlaria-reports");
            Users = new Users(this, defaultPath + "users/me");
            CustomRequest = new CustomRequest(this);
        }

        public AuthMethod AuthMethod { get; set; }

        public Endpoint<Post> Posts { get; }

        public Endpoint<ZenlariaReport> ZenlariaReports { get; }

        public Users Users { get; }

        public CustomRequest CustomRequest { get; }

        public async Task RequestJWToken(string username, string password)
        {
            var body = new Dictionary<string, string> { { "username", username }, { "password", password } };
            _token = (string)(await SendAsync<JObject>(HttpMethod.Post, "jwt-auth/v1/token", body, false).ConfigureAwait(false))["token"];
        }

        public string GetToken() => _token;

        public void Logout() => _token = null;

        /// <summary>
        /// The device and sales-tracker calls come from the app's own anthem/v1 routes;
        /// WordPressPCL's client has no such methods.
        /// </summary>
        public Task<Dictionary<string, string>> GetRegisteredDevices() =>
            SendAsync<Dictionary<string, string>>(HttpMethod.Get, "anthem/v1/devices", null, true);

        public Task<bool> RegisterFirebaseToken(Dictionary<string, string> registration) =>
            SuccessAsync("anthem/v1/devices/register", registration);

        public Task<bool> UnRegisterFirebaseToken(string token) =>
            SuccessAsync("anthem/v1/devices/unregister", new Dictionary<string, string> { { "dev_token", token } });

        public Task<SalesTrackerResult> GetSalesTracker() =>
            SendAsync<SalesTrackerResult>(HttpMethod.Get, "anthem/v1/salestracker", null, true);

        public Task<SalesTrackerProductsResult> GetSalesTrackerProduct(int id) =>
            SendAsync<SalesTrackerProductsResult>(HttpMethod.Get, "anthem/v1/salestracker/" + id, null, true);

        private async Task<bool> SuccessAsync(string route, object body) =>
            (bool)(await SendAsync<JObject>(HttpMethod.Post, route, body, true).ConfigureAwait(false))["success"];

        // The token is read before the first await, so a call started before Logout still carries it.
        internal async Task<T> SendAsync<T>(HttpMethod method, string route, object body, bool useAuth)
        {
            var request = new HttpRequestMessage(method, route);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            if (useAuth && AuthMethod == AuthMethod.JWT && _token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            }
            using (var response = await _http.SendAsync(request).ConfigureAwait(false))
            {
                string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // A failed status becomes an HttpRequestException with code, method, route and
                    // body, whereas WordPressPCL throws its own WPException.
                    throw new HttpRequestException($"{(int)response.StatusCode} {method} {route}: {text}");
                }
                return JsonConvert.DeserializeObject<T>(text);
            }
        }
    }

    public class Endpoint<T>
    {
        private readonly WordPressClient _client;
        private readonly string _route;

        internal Endpoint(WordPressClient client, string route)
        {
            _client = client;
            _route = route;
        }

        public async Task<IEnumerable<T>> Query(PostsQueryBuilder query, bool useAuth = false) =>
            await _client.SendAsync<List<T>>(HttpMethod.Get, _route + query.BuildQuery(), null, useAuth).ConfigureAwait(false);
    }

    public class Users
    {
        private readonly WordPressClient _client;
        private readonly string _route;

        internal Users(WordPressClient client, string route)
        {
            _client = client;
            _route = route;
        }

        public Task<User> GetCurrentUser() => _client.SendAsync<User>(HttpMethod.Get, _route, null, true);
    }

    public class CustomRequest
    {
        private readonly WordPressClient _client;

        internal CustomRequest(WordPressClient client)
        {
            _client = client;
        }

        public Task<TOut> Create<TIn, TOut>(string route, TIn body, bool useAuth = true) =>
            _client.SendAsync<TOut>(HttpMethod.Post, route, body, useAuth);

        public Task<T> Get<T>(string route, bool embed = false, bool useAuth = false) =>
            _client.SendAsync<T>(HttpMethod.Get, embed ? route + "?_embed" : route, null, useAuth);
    }
}

namespace WordPressPCL.Utility
{
    public class PostsQueryBuilder
    {
        public int Page { get; set; } = 1;

        public int PerPage { get; set; } = 10;

        public bool Embed { get; set; }

        public int[] Categories { get; set; }

        public string BuildQuery()
        {
            string query = $"?page={Page}&per_page={PerPage}";
            if (Categories != null && Categories.Length > 0)
            {
                query += "&categories=" + string.Join(",", Categories);
            }
            return Embed ? query + "&_embed" : query;
        }
    }
}
