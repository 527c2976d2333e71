/*
 * Receives the browser redirect that ends an OAuth sign-in and passes its URI to the authenticator
 * held in AuthenticationState, so that the Xamarin.Auth flow can read the result. The activity
 * then closes at once.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Xamarin.Auth;

namespace Social.Droid
{
    [Activity(Label = "ActivityCustomUrlSchemeInterceptor", NoHistory = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { "com.dordedex.social", "yxYOUR-YANDEX-CLIENT-ID", "https" }, DataPaths = new[] { "/", "/oauth2redirect", "//token" }, AutoVerify = true)]

    public class ActivityCustomUrlSchemeInterceptor : Activity
    {
        string message;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Intent.Data is the redirect that matched the intent filter. It is rebuilt as a
            // System.Uri because that is the type OnPageLoading takes.
            var uri_android = new Uri(Intent.Data.ToString());
            ((WebAuthenticator)AuthenticationState.Authenticator).OnPageLoading(uri_android);

            // Finish returns to the previous screen. NoHistory also keeps this activity off the
            // back stack.
            Finish();
        }
    }
}
