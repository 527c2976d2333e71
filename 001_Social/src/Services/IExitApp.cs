/*
 * Contract for a platform service that closes the running app.
 */
namespace Social.Services
{
    public interface IExitApp
    {
        void ExitApp();
    }
}
