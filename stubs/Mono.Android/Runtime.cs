// Stand-in for Android.Runtime (Mono.Android is not here). The app's resource ids are its own:
// there are no library resources whose ids would need updating.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
