/*
 * Fetches the remote database list and files for three services. Each method opens a new client
 * for one call and picks it by the service string; any string other than YANDEX or DROPBOX goes to
 * the WebDAV branch. ListDatabases reduces every listing to plain file names ending in .xml,
 * sorted. DownloadAsync takes one of those names, joins it to the same remote folder and writes it
 * under that name into the local temp folder.
 */
using Dropbox.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WebDav;
using YandexDisk.Client.Http;
using YandexDisk.Client.Protocol;

namespace ElmeDor.API
{
    /// <summary>
    /// Lists and downloads the database files (.xml) of a remote folder ("/Initial", "/Paid") through the
    /// client of a service: YANDEX, DROPBOX or NEXTCLOUD, as Settings.PremiumServer names them.
    /// </summary>
    public static class CloudStorage
    {
        public static List<string> ListDatabases(string service, string remoteFolder)
        {
            // The async work runs on the thread pool while the caller blocks on it, so its awaits
            // never need the calling (often UI) thread. GetAwaiter().GetResult() rethrows the
            // first error itself, not an AggregateException.
            return Task.Run(async () =>
            {
                List<string> names = new List<string>();
                if (service == "YANDEX")
                {
                    using (DiskHttpApi api = new DiskHttpApi("YOUR_YANDEX_DISK_TOKEN"))
                    {
                        Resource folder = await api.MetaInfo.GetInfoAsync(new ResourceRequest { Path = remoteFolder });
                        names = folder.Items.Where(x => x.Type == ResourceType.File).Select(x => x.Name).ToList();
                    }
                }
                else if (service == "DROPBOX")
                {
                    using (DropboxClient dbx = new DropboxClient("YOUR_DROPBOX_ACCESS_TOKEN"))
                    {
                        var list = await dbx.Files.ListFolderAsync(remoteFolder);
                        names = list.Entries.Where(x => x.IsFile).Select(x => x.Name).ToList();
                    }
                }
                else
                {
                    using (WebDavClient client = new WebDavClient())
                    {
                        PropfindResponse response = await client.Propfind(remoteFolder);
                        if (!response.IsSuccessful)
                        {
                            throw new IOException("The folder " + remoteFolder + " can't be listed.");
                        }
                        // Folders are dropped, including the listed folder itself. A name is the
                        // last path segment of the URI, unescaped: "/Paid/My%20Base.xml" gives "My
                        // Base.xml".
                        names = response.Resources.Where(x => !x.IsCollection).Select(x => Uri.UnescapeDataString(x.Uri.Split('/').Last())).ToList();
                    }
                }
                // The .xml test ignores case, so "A.XML" stays; other files are dropped whichever
                // branch listed them.
                return names.Where(x => x.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).OrderBy(x => x).ToList();
            }).GetAwaiter().GetResult();
        }

        public static async Task DownloadAsync(string service, string remoteFolder, string name, string tempFolder)
        {
            // For example, "/Paid" and "Sony.xml" give "/Paid/Sony.xml" remotely and
            // tempFolder\Sony.xml locally.
            string remotePath = remoteFolder + "/" + name;
            string localFile = Path.Combine(tempFolder, name);
            if (service == "YANDEX")
            {
                using (DiskHttpApi api = new DiskHttpApi("YOUR_YANDEX_DISK_TOKEN"))
                {
                    await api.Files.DownloadFileAsync(remotePath, localFile);
                }
            }
            else if (service == "DROPBOX")
            {
                using (DropboxClient dbx = new DropboxClient("YOUR_DROPBOX_ACCESS_TOKEN"))
                using (var response = await dbx.Files.DownloadAsync(remotePath))
                {
                    // The whole file is read into memory before writing, and WriteAllBytes
                    // replaces any earlier local copy.
                    File.WriteAllBytes(localFile, await response.GetContentAsByteArrayAsync());
                }
            }
            else
            {
                using (WebDavClient client = new WebDavClient())
                using (WebDavStreamResponse response = await client.GetRawFile(remotePath))
                {
                    if (!response.IsSuccessful)
                    {
                        throw new IOException("The file " + remotePath + " can't be downloaded.");
                    }
                    using (FileStream file = File.Create(localFile))
                    {
                        await response.Stream.CopyToAsync(file);
                    }
                }
            }
        }
    }
}
