// Stand-in for Xamarin.Auth (not served by NuGet here): OAuth 2 sign-in with the implicit grant,
// over real HTTP. When the environment variable SIGNIN_STANDIN_URL is set, every request meant
// for a provider's host goes to that address instead, keeping its path and query.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public Account Account { get; }
        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public abstract class Authenticator
    {
        public string Title { get; set; }
        /// <summary>
        /// AllowCancel and ShowErrors are stored but never read here, whereas in Xamarin.Auth
        /// ShowErrors decides whether an error is shown to the user.
        /// </summary>
        public bool AllowCancel { get; set; } = true;
        public bool ShowErrors { get; set; } = true;

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;
        public event EventHandler BrowsingCompleted;

        public void OnSucceeded(Account account)
        {
            BrowsingCompleted?.Invoke(this, EventArgs.Empty);
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }

        public void OnError(string message)
        {
            Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
        }
    }

    public abstract class WebAuthenticator : Authenticator
    {
        public abstract Task<Uri> GetInitialUrlAsync();

        /// <summary>
        /// The browser is loading url: the redirect finishes the sign-in.
        /// </summary>
        public virtual void OnPageLoading(Uri url)
        {
        }
    }

    public class OAuth2Authenticator : WebAuthenticator
    {
        readonly string clientId, scope;
        readonly Uri authorizeUrl, redirectUrl;
        readonly string state = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Only clientId, scope and the two URIs are kept; clientSecret, accessTokenUrl,
        /// getUsernameAsync and isUsingNativeUI are dropped, so sign-in always takes the implicit
        /// grant and never trades a code at the token URL as Xamarin.Auth does when accessTokenUrl
        /// is given.
        /// </summary>
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl,
            Uri redirectUrl, Uri accessTokenUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null,
            bool isUsingNativeUI = false)
        {
            this.clientId = clientId;
            this.scope = scope;
            this.authorizeUrl = authorizeUrl;
            this.redirectUrl = redirectUrl;
        }

        /// <summary>
        /// The authorize URL with the client, the redirect, the scope and the state added to what
        /// it already asks.
        /// </summary>
        public override Task<Uri> GetInitialUrlAsync()
        {
            var query = FormData.Parse(authorizeUrl.Query);
            var add = new List<KeyValuePair<string, string>>();
            void put(string k, string v)
            {
                if (!string.IsNullOrEmpty(v) && !query.ContainsKey(k)) add.Add(new KeyValuePair<string, string>(k, v));
            }
            put("client_id", clientId);
            put("redirect_uri", redirectUrl.OriginalString);
            put("response_type", "token");
            put("scope", scope);
            put("state", state);
            string sep = string.IsNullOrEmpty(authorizeUrl.Query) ? "?" : "&";
            string url = authorizeUrl.AbsoluteUri + (add.Count > 0 ? sep + FormData.Encode(add) : "");
            return Task.FromResult(new Uri(url));
        }

        /// <summary>
        /// A redirect to the redirect URI carries the token, or an error, in its fragment or query.
        /// </summary>
        public override void OnPageLoading(Uri url)
        {
            // Only the scheme is compared with the redirect URI, so any page loaded with that
            // scheme ends the sign-in, while Xamarin.Auth also matches host and path.
            if (!string.Equals(url.Scheme, redirectUrl.Scheme, StringComparison.OrdinalIgnoreCase)) return;
            var values = FormData.Parse(url.Query);
            foreach (var kv in FormData.Parse(url.Fragment)) values[kv.Key] = kv.Value;

            if (values.TryGetValue("error", out var error))
            {
                values.TryGetValue("error_description", out var description);
                OnError("OAuth error = " + (description ?? error));
                return;
            }
            if (values.TryGetValue("state", out var s) && s != state)
            {
                OnError("Invalid state from server. Possible forgery!");
                return;
            }
            if (!values.ContainsKey("access_token"))
            {
                OnError("Expected access_token in access token response, but did not receive one.");
                return;
            }
            // The account gets every value of the redirect as its properties and no username,
            // since getUsernameAsync was dropped.
            OnSucceeded(new Account(values));
        }
    }

    public class Response
    {
        readonly string text;

        public Response(string text)
        {
            this.text = text;
        }

        public string GetResponseText() => text;
    }

    /// <summary>
    /// A request to a provider's API on behalf of an account: its token goes as a Bearer header.
    /// </summary>
    public class OAuth2Request
    {
        static readonly HttpClient client = new HttpClient();

        readonly string method;
        readonly Uri url;
        readonly IDictionary<string, string> parameters;
        readonly Account account;

        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            this.method = method;
            this.url = url;
            this.parameters = parameters;
            this.account = account;
        }

        public async Task<Response> GetResponseAsync()
        {
            var target = url.AbsoluteUri;
            if (parameters != null && parameters.Count > 0)
                target += (string.IsNullOrEmpty(url.Query) ? "?" : "&") + FormData.Encode(parameters);
            var request = new HttpRequestMessage(new HttpMethod(method), Providers.Resolve(new Uri(target)));
            if (account != null && account.Properties.TryGetValue("access_token", out var token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                return new Response(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
    }

    static class Providers
    {
        /// <summary>
        /// The address a provider's URL is sent to: SIGNIN_STANDIN_URL when it is set.
        /// </summary>
        public static Uri Resolve(Uri url)
        {
            var standin = Environment.GetEnvironmentVariable("SIGNIN_STANDIN_URL");
            if (string.IsNullOrEmpty(standin)) return url;
            return new Uri(new Uri(standin), url.PathAndQuery);
        }
    }

    static class FormData
    {
        public static Dictionary<string, string> Parse(string s)
        {
            var d = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(s)) return d;
            foreach (var part in s.TrimStart('?', '#').Split('&'))
            {
                if (part.Length == 0) continue;
                int i = part.IndexOf('=');
                string k = Uri.UnescapeDataString(i < 0 ? part : part.Substring(0, i));
                d[k] = i < 0 ? "" : Uri.UnescapeDataString(part.Substring(i + 1).Replace('+', ' '));
            }
            return d;
        }

        public static string Encode(IEnumerable<KeyValuePair<string, string>> values) =>
            string.Join("&", values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
    }
}

namespace Xamarin.Auth.Presenters
{
    /// <summary>
    /// Opens the provider's sign-in page; the phone's browser is a plain HTTP request, whose
    /// redirect is handed to the app as a VIEW intent.
    /// </summary>
    public class OAuthLoginPresenter
    {
        static readonly HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public void Login(Authenticator authenticator)
        {
            var web = (WebAuthenticator)authenticator;
            var ui = SynchronizationContext.Current;
            Task.Run(async () =>
            {
                try
                {
                    var url = await web.GetInitialUrlAsync().ConfigureAwait(false);
                    using (var response = await browser.GetAsync(Providers.Resolve(url)).ConfigureAwait(false))
                    {
                        var location = response.Headers.Location;
                        if (location == null)
                            throw new InvalidOperationException("The sign-in page answered " + (int)response.StatusCode + " without a redirect.");
                        Android.App.Application.Context.StartActivity(new Android.Content.Intent(
                            Android.Content.Intent.ActionView, Android.Net.Uri.Parse(location.OriginalString)));
                    }
                }
                catch (Exception e)
                {
                    if (ui != null) ui.Post(_ => authenticator.OnError(e.Message), null);
                    else authenticator.OnError(e.Message);
                }
            });
        }
    }
}
