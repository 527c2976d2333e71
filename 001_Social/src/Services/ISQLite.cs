/*
 * Platform hook that resolves a database file path from name and version.
 */
namespace Social.Services
{
  public interface ISQLite
  {
    string GetDatabasePath(string fileName, string fileVersion);
  }
}
