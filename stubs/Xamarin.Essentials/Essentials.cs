// Stand-in for Xamarin.Essentials: NuGet serves it, but its netstandard build throws for Battery
// and its Map clashes with Xamarin.Forms.Maps.Map. Battery follows the stand-in phone's
// power-save mode.
using System;

namespace Xamarin.Essentials
{
    public enum EnergySaverStatus { Unknown = 0, On = 1, Off = 2 }

    public class EnergySaverStatusChangedEventArgs : EventArgs
    {
        public EnergySaverStatusChangedEventArgs(EnergySaverStatus status)
        {
            EnergySaverStatus = status;
        }

        public EnergySaverStatus EnergySaverStatus { get; }
    }

    public static class Battery
    {
        static EventHandler<EnergySaverStatusChangedEventArgs> changed;

        public static EnergySaverStatus EnergySaverStatus =>
            Android.Host.PowerSaveMode ? EnergySaverStatus.On : EnergySaverStatus.Off;

        public static event EventHandler<EnergySaverStatusChangedEventArgs> EnergySaverStatusChanged
        {
            add
            {
                if (changed == null) Android.Host.PowerSaveModeChanged += onpowersave;
                changed += value;
            }
            remove
            {
                changed -= value;
                if (changed == null) Android.Host.PowerSaveModeChanged -= onpowersave;
            }
        }

        static void onpowersave(object sender, EventArgs e)
        {
            changed?.Invoke(null, new EnergySaverStatusChangedEventArgs(EnergySaverStatus));
        }
    }

    /// <summary>
    /// Runtime permissions; the app asks for none yet.
    /// </summary>
    public static partial class Permissions
    {
    }
}
