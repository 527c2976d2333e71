/*
 * Contract for requesting map-related permissions, reporting the result through one of two
 * callbacks.
 */
using System;
using BasePermission=Xamarin.Essentials.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;


namespace Social.Services
{
    public interface IPermissions
    {
        void getPermissionsForMaps(Action accept, Action noaccept);
    }
}
