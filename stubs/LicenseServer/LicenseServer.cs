// Stand-in for the licence server (it can't be had here): it always answers that a key is not valid.
using System.Threading.Tasks;

namespace ElmeDor.Additional
{
    internal static class LicenseServer
    {
        public static Task<bool> IsKeyValidAsync(string key) => Task.FromResult(false);
    }
}
