// Replacement for YandexDisk.Client (not served here; Yandex Disk can't be had): the remote storage is the
// local folder named by the environment variable CLOUD_STORAGE_FOLDER, paths such as "/Paid/x.xml" below it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using YandexDisk.Client.Clients;
using YandexDisk.Client.Protocol;

namespace YandexDisk.Client.Http
{
    public class DiskHttpApi : IDisposable
    {
        public DiskHttpApi(string oauthKey)
        {
            string root = Environment.GetEnvironmentVariable("CLOUD_STORAGE_FOLDER");
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
            {
                throw new InvalidOperationException("The cloud storage folder (CLOUD_STORAGE_FOLDER) is not set or does not exist.");
            }
            MetaInfo = new MetaInfoClient(root);
            Files = new FilesClient(root);
        }

        public MetaInfoClient MetaInfo { get; }

        public FilesClient Files { get; }

        public void Dispose() { }
    }
}

namespace YandexDisk.Client.Protocol
{
    public enum ResourceType
    {
        Dir,
        File
    }

    public class ResourceRequest
    {
        public string Path { get; set; }
    }

    public class Resource
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public ResourceType Type { get; set; }
        public List<Resource> Items { get; set; }
    }
}

namespace YandexDisk.Client.Clients
{
    public class MetaInfoClient
    {
        private readonly string root;

        internal MetaInfoClient(string root)
        {
            this.root = root;
        }

        public Task<Resource> GetInfoAsync(ResourceRequest request)
        {
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(root, request.Path.Trim('/').Replace('/', Path.DirectorySeparatorChar)));
            Resource resource = new Resource { Name = folder.Name, Path = request.Path, Type = ResourceType.Dir };
            // Every entry is returned, sorted by name. Yandex Disk returns only a first page of 20
            // items unless a limit is given.
            resource.Items = folder.GetFileSystemInfos().OrderBy(x => x.Name)
                .Select(x => new Resource { Name = x.Name, Path = request.Path.TrimEnd('/') + "/" + x.Name, Type = x is FileInfo ? ResourceType.File : ResourceType.Dir })
                .ToList();
            return Task.FromResult(resource);
        }
    }

    public class FilesClient
    {
        private readonly string root;

        internal FilesClient(string root)
        {
            this.root = root;
        }

        public Task DownloadFileAsync(string path, string localFile)
        {
            File.Copy(Path.Combine(root, path.Trim('/').Replace('/', Path.DirectorySeparatorChar)), localFile, true);
            return Task.CompletedTask;
        }
    }
}
