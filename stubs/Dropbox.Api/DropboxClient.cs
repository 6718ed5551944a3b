// Replacement for Dropbox.Api (not served here; its server can't be had): the remote storage is the
// local folder named by the environment variable CLOUD_STORAGE_FOLDER, paths such as "/Paid/x.xml" below it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dropbox.Api.Files;
using Dropbox.Api.Stone;
using Dropbox.Api.Users;

namespace Dropbox.Api
{
    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken)
        {
            string root = Environment.GetEnvironmentVariable("CLOUD_STORAGE_FOLDER");
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
            {
                throw new InvalidOperationException("The cloud storage folder (CLOUD_STORAGE_FOLDER) is not set or does not exist.");
            }
            Users = new UsersUserRoutes();
            Files = new FilesUserRoutes(root);
        }

        public UsersUserRoutes Users { get; }

        public FilesUserRoutes Files { get; }

        public void Dispose() { }
    }
}

namespace Dropbox.Api.Users
{
    public class FullAccount { }

    public class UsersUserRoutes
    {
        /// <summary>
        /// Returns an empty account at once and never checks the token. Dropbox.Api instead asks
        /// the server for the account that the token belongs to.
        /// </summary>
        public Task<FullAccount> GetCurrentAccountAsync() => Task.FromResult(new FullAccount());
    }
}

namespace Dropbox.Api.Stone
{
    public interface IDownloadResponse<out TResponse> : IDisposable
    {
        Task<byte[]> GetContentAsByteArrayAsync();
        Task<string> GetContentAsStringAsync();
    }
}

namespace Dropbox.Api.Files
{
    public class Metadata
    {
        public string Name { get; set; }
        public bool IsFile { get; set; }
    }

    public class FileMetadata : Metadata { }

    public class ListFolderResult
    {
        public IList<Metadata> Entries { get; set; }
        public bool HasMore { get; set; }
    }

    public class FilesUserRoutes
    {
        private readonly string root;

        internal FilesUserRoutes(string root)
        {
            this.root = root;
        }

        private string Local(string path) => Path.Combine(root, path.Trim('/').Replace('/', Path.DirectorySeparatorChar));

        public Task<ListFolderResult> ListFolderAsync(string path)
        {
            List<Metadata> entries = new DirectoryInfo(Local(path)).GetFileSystemInfos().OrderBy(x => x.Name)
                .Select(x => x is FileInfo ? new FileMetadata { Name = x.Name, IsFile = true } : new Metadata { Name = x.Name })
                .ToList();
            return Task.FromResult(new ListFolderResult { Entries = entries, HasMore = false });
        }

        /// <summary>
        /// Here the cursor is listed as a folder path. In Dropbox.Api it is an opaque token taken
        /// from an earlier ListFolderResult.
        /// </summary>
        public Task<ListFolderResult> ListFolderContinueAsync(string cursor) => ListFolderAsync(cursor);

        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path)
        {
            return Task.FromResult<IDownloadResponse<FileMetadata>>(new DownloadResponse(Local(path)));
        }

        private class DownloadResponse : IDownloadResponse<FileMetadata>
        {
            private readonly string file;

            public DownloadResponse(string file)
            {
                if (!File.Exists(file))
                {
                    // A missing file throws FileNotFoundException here. Dropbox.Api raises an
                    // ApiException carrying a DownloadError instead.
                    throw new FileNotFoundException("Not found: " + file);
                }
                this.file = file;
            }

            public Task<byte[]> GetContentAsByteArrayAsync() => Task.FromResult(File.ReadAllBytes(file));

            public Task<string> GetContentAsStringAsync() => Task.FromResult(Encoding.UTF8.GetString(File.ReadAllBytes(file)));

            public void Dispose() { }
        }
    }
}
