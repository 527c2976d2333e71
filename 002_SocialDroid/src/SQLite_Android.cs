/*
 * Gives shared code, through the DependencyService registration, the path to the SQLite database
 * in the personal folder. It first copies the bundled asset of the same name there when the file
 * is missing or the version is not "1".
 */
using Social.Services;
using System;
using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(Social.Droid.SQLite_Android))]
namespace Social.Droid
{
    public class SQLite_Android : ISQLite
    {
        public SQLite_Android()
        {
        }

        public string GetDatabasePath(string sqliteFilename, string sqliteFileVersion)
        {
            string documentsPath =
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal);// Documents folder
            string path = Path.Combine(documentsPath, sqliteFilename);

            // Any version other than "1" forces a new copy. FileMode.Create truncates the file, so
            // an existing database is overwritten.
            if (!File.Exists(path) || sqliteFileVersion != "1")
            {
                var s = Forms.Context.Assets.Open(sqliteFilename);

                using (FileStream outputStream = new FileStream
                    (path, FileMode.Create))
                {
                    // Copies in 1 KB chunks until Read returns 0 at the end of the asset. For
                    // example, a 2500-byte asset is written as 1024, 1024 and then 452 bytes.
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = s.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        outputStream.Write(buffer, 0, bytesRead);
                    }
                    outputStream.Flush();
                    outputStream.Close();
                    s.Close();
                }
            }
            return path;
        }
    }
}
