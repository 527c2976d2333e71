/*
 * Lists the build variants and holds the node and image URLs for a build.
 */
namespace Social
{
    public enum builds
    {
        private_ver, pub_ver, test_ver
    }
    public struct buildsettings
    {
        public string nodeUrl, ImageUrl;
    }
}
