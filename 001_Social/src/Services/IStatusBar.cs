/*
 * Platform hook that shows or hides the device status bar.
 */
namespace Social.Services
{
  public interface IStatusBar
  {
    void ShowStatusBar();
    void HideStatusBar();

  }
}
