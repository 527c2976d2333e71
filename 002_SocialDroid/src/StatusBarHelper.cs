/*
 * Hides and shows the Android status bar for shared code through the IStatusBar dependency
 * service. It does this by toggling the Fullscreen window flag on the current Forms activity.
 * IsHide makes repeated calls do nothing, and the flags saved when hiding are written back when
 * showing.
 */
using Android.App;
using Android.Views;
using Social.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(Social.Droid.StatusBarHelper))]
namespace Social.Droid
{

    class StatusBarHelper : IStatusBar
    {
        WindowManagerFlags _originalFlags;

        bool IsHide
        {
            get;
            set;
        }

        public void HideStatusBar()
        {
            if (IsHide)
                return;

            IsHide = true;
            var activity = ((Android.Support.V7.App.AppCompatActivity)Forms.Context);

            WindowManagerLayoutParams attributes = activity.Window.Attributes;
            // The flags are saved before Fullscreen is added, and IsHide skips a repeated hide, so
            // the saved value never includes the fullscreen flag.
            _originalFlags = attributes.Flags;
            attributes.Flags |= WindowManagerFlags.Fullscreen;
            // Assigning Attributes back to the window is what applies the change; editing the
            // returned object alone does not.
            activity.Window.Attributes = attributes;
        }

        public void ShowStatusBar()
        {
            if (!IsHide)
                return;

            IsHide = false;
            var activity = ((Android.Support.V7.App.AppCompatActivity)Forms.Context);

            WindowManagerLayoutParams attributes = activity.Window.Attributes;
            // Restoring the whole saved set also undoes any other flag that was changed while the
            // bar was hidden.
            attributes.Flags = _originalFlags;
            activity.Window.Attributes = attributes;
        }
    }
}
