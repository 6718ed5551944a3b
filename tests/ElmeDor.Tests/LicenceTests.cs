/*
 * Tests for stored licences and their check cache. LicenseCheck reads .lic files from the folder
 * in its static _licensesFolderPath. LicenseCache saves and loads a licence's last check time
 * under its static _cacheFolderPath. Each test points the static field at its own TestFolder
 * before any call that reads it.
 */
using System;
using System.IO;
using System.Linq;
using ElmeDor.Additional;
using Xunit;

namespace ElmeDor.Tests
{
    public class LicenceTests
    {
        [Fact]
        public async System.Threading.Tasks.Task StoredLicencesAreLoadedAndTheirKeysRefused()
        {
            using (TestFolder folder = new TestFolder())
            {
                File.WriteAllLines(Path.Combine(folder.Path, "premium.lic"), new[] { "Premium", "AAAA-BBBB-CCCC" });
                // This file has a product line but no key line, so it must be skipped;
                // Assert.Single then sees only premium.lic.
                File.WriteAllLines(Path.Combine(folder.Path, "broken.lic"), new[] { "Premium" });
                LicenseCheck._licensesFolderPath = folder.Path;

                StoredLicense licence = Assert.Single(LicenseCheck.LoadStoredLicenses());

                Assert.Equal(new[] { "Premium", "AAAA-BBBB-CCCC", Path.Combine(folder.Path, "premium.lic") }, new[] { licence.Product, licence.Key, licence.FilePath });
                // The stored key is expected to be refused by the check.
                Assert.False(await LicenseCheck.CheckLicenseAsync(licence.Key));
            }
        }

        [Fact]
        public void TheCacheKeepsALicencesLastCheckAndTrustsNoHandMadeFile()
        {
            using (TestFolder folder = new TestFolder())
            {
                LicenseCache._cacheFolderPath = folder.Path;
                // The cache file name is derived from the licence path, and the same name is used
                // to save and to load.
                string name = LicenseCache.NormalizeFileName(Path.Combine(folder.Path, "premium.lic"));
                DateTime lastCheck = new DateTime(2026, 12, 1, 10, 30, 0, DateTimeKind.Local);

                Assert.Null(LicenseCache.Load(name));
                LicenseCache.Save(new CachedLicenseInfo { LastCheck = lastCheck }, name);

                Assert.Equal(lastCheck, LicenseCache.Load(name).LastCheck);
                // The cache file is overwritten with a bare round-trip timestamp. Load must then
                // throw rather than return it, so only the format Save writes is accepted.
                File.WriteAllText(Path.Combine(folder.Path, name), DateTime.Now.ToString("o"));
                Assert.ThrowsAny<Exception>(() => LicenseCache.Load(name));
            }
        }
    }
}
