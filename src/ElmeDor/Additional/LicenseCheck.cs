using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace ElmeDor.Additional
{
    public class StoredLicense
    {
        public string Product { get; set; }
        public string FilePath { get; set; }
        public string Key { get; set; }
    }

    public static class LicenseCheck
    {
        /// <summary>Each licence is a file of this folder: its product on the first line, its key on the second.</summary>
        public static string _licensesFolderPath = "C:\\Users\\Public\\SharedLibrary\\Licenses\\";

        public static IEnumerable<StoredLicense> LoadStoredLicenses()
        {
            if (!Directory.Exists(_licensesFolderPath))
            {
                return new List<StoredLicense>();
            }
            return Directory.GetFiles(_licensesFolderPath)
                .Select(file => new { file, lines = File.ReadAllLines(file) })
                .Where(x => x.lines.Length >= 2)
                .Select(x => new StoredLicense { Product = x.lines[0].Trim(), Key = x.lines[1].Trim(), FilePath = x.file })
                .ToList();
        }

        /// <summary>Asks the licence server whether the key is valid.</summary>
        public static Task<bool> CheckLicenseAsync(string key) => LicenseServer.IsKeyValidAsync(key);
    }

    public class CachedLicenseInfo
    {
        public DateTime LastCheck { get; set; }
    }

    /// <summary>
    /// The time of a licence's last good check, a small file a licence in the cache folder, readable only by the
    /// user that wrote it, so that no file made by hand passes for a good check.
    /// </summary>
    public static class LicenseCache
    {
        public static string _cacheFolderPath = Path.Combine(Path.GetTempPath(), "LicenseCache");

        public static string NormalizeFileName(string path)
        {
            string name = Path.GetFileName(path);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name + ".cache";
        }

        public static CachedLicenseInfo Load(string fileName)
        {
            string file = Path.Combine(_cacheFolderPath, fileName);
            if (!File.Exists(file))
            {
                return null;
            }
            string lastCheck = Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(file), null, DataProtectionScope.CurrentUser));
            return new CachedLicenseInfo { LastCheck = DateTime.Parse(lastCheck, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) };
        }

        public static void Save(CachedLicenseInfo info, string fileName)
        {
            Directory.CreateDirectory(_cacheFolderPath);
            byte[] lastCheck = Encoding.UTF8.GetBytes(info.LastCheck.ToString("o", CultureInfo.InvariantCulture));
            File.WriteAllBytes(Path.Combine(_cacheFolderPath, fileName), ProtectedData.Protect(lastCheck, null, DataProtectionScope.CurrentUser));
        }
    }
}
