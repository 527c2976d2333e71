using Xamarin.Auth;

namespace Social
{
    /// <summary>
    /// The authenticator in progress, for the platform's redirect interceptor.
    /// </summary>
    public static class AuthenticationState
    {
        public static Authenticator Authenticator;
    }
}
