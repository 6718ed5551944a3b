// Replacement for WebDav.Client (not served here; the Nextcloud server can't be had): the remote storage is the
// local folder named by the environment variable CLOUD_STORAGE_FOLDER, request paths such as "/Initial/x.xml" below it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WebDav
{
    public class WebDavResource
    {
        public string Uri { get; set; }
        public bool IsCollection { get; set; }
    }

    public class PropfindResponse
    {
        public bool IsSuccessful { get; set; }
        public IReadOnlyCollection<WebDavResource> Resources { get; set; }
    }

    public class WebDavStreamResponse : IDisposable
    {
        public bool IsSuccessful { get; set; }
        public Stream Stream { get; set; }

        public void Dispose() => Stream?.Dispose();
    }

    public class WebDavClient : IDisposable
    {
        private static string Local(string requestUri)
        {
            string root = Environment.GetEnvironmentVariable("CLOUD_STORAGE_FOLDER") ?? "";
            return Path.Combine(root, requestUri.Trim('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public Task<PropfindResponse> Propfind(string requestUri)
        {
            DirectoryInfo folder = new DirectoryInfo(Local(requestUri));
            PropfindResponse response = new PropfindResponse { IsSuccessful = folder.Exists, Resources = new List<WebDavResource>() };
            if (folder.Exists)
            {
                // Only the folder's entries are returned. A WebDAV PROPFIND answer also lists the
                // requested folder itself.
                response.Resources = folder.GetFileSystemInfos().OrderBy(x => x.Name)
                    .Select(x => new WebDavResource { Uri = requestUri.TrimEnd('/') + "/" + x.Name, IsCollection = x is DirectoryInfo })
                    .ToList();
            }
            return Task.FromResult(response);
        }

        public Task<WebDavStreamResponse> GetRawFile(string requestUri)
        {
            string file = Local(requestUri);
            WebDavStreamResponse response = new WebDavStreamResponse { IsSuccessful = File.Exists(file) };
            if (response.IsSuccessful)
            {
                response.Stream = File.OpenRead(file);
            }
            return Task.FromResult(response);
        }

        public void Dispose() { }
    }
}
