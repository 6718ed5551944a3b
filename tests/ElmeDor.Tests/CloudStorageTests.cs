/*
 * Runs one listing and download test for each of three service names against a fake remote folder
 * inside a temporary folder. The fake folder holds a subfolder, two .xml files and a .txt file.
 * CloudStorage.ListDatabases must return only the .xml names, and DownloadAsync must copy one
 * file's text into a second temporary folder.
 */
using System;
using System.IO;
using ElmeDor.API;
using Xunit;

namespace ElmeDor.Tests
{
    public class CloudStorageTests
    {
        [Theory]
        [InlineData("NEXTCLOUD", "/Initial")]
        [InlineData("YANDEX", "/Paid")]
        [InlineData("DROPBOX", "/Paid")]
        public async System.Threading.Tasks.Task TheDatabasesOfARemoteFolderAreListedAndDownloaded(string service, string remoteFolder)
        {
            using (TestFolder cloud = new TestFolder())
            using (TestFolder temp = new TestFolder())
            {
                string folder = Path.Combine(cloud.Path, remoteFolder.Trim('/'));
                Directory.CreateDirectory(Path.Combine(folder, "Old"));
                File.WriteAllText(Path.Combine(folder, "Kramer.xml"), "kramer");
                File.WriteAllText(Path.Combine(folder, "AJA.xml"), "aja");
                File.WriteAllText(Path.Combine(folder, "readme.txt"), "not a database");
                // The storage clients look up this variable to find their root folder, so it must
                // point at cloud.Path before CloudStorage is called.
                Environment.SetEnvironmentVariable("CLOUD_STORAGE_FOLDER", cloud.Path);

                // The "Old" folder and readme.txt must be left out, and the names must come
                // sorted, so "AJA.xml" comes before "Kramer.xml".
                Assert.Equal(new[] { "AJA.xml", "Kramer.xml" }, CloudStorage.ListDatabases(service, remoteFolder));
                await CloudStorage.DownloadAsync(service, remoteFolder, "Kramer.xml", temp.Path);

                Assert.Equal("kramer", File.ReadAllText(Path.Combine(temp.Path, "Kramer.xml")));
            }
        }
    }
}
