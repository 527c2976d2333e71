/*
 * Registers the Android IExitApp service for DependencyService; ExitApp finishes the activity
 * behind Forms.Context together with its task's activities.
 */
using Android.App;
using Social.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(Social.Droid.ExitApp_Android))]
namespace Social.Droid
{
    /// <summary>
    /// Closes the app's activities.
    /// </summary>
    public class ExitApp_Android : IExitApp
    {
        public void ExitApp()
        {
            ((Activity)Forms.Context).FinishAffinity();
        }
    }
}
