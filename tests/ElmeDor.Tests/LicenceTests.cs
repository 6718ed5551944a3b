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
        public void StoredLicencesAreLoadedAndTheirKeysRefused()
        {
            using (TestFolder folder = new TestFolder())
            {
                File.WriteAllLines(Path.Combine(folder.Path, "premium.lic"), new[] { "Premium", "AAAA-BBBB-CCCC" });
                File.WriteAllLines(Path.Combine(folder.Path, "broken.lic"), new[] { "Premium" });
                LicenseCheck._licensesFolderPath = folder.Path;

                StoredLicense licence = Assert.Single(LicenseCheck.LoadStoredLicenses());

                Assert.Equal(new[] { "Premium", "AAAA-BBBB-CCCC", Path.Combine(folder.Path, "premium.lic") }, new[] { licence.Product, licence.Key, licence.FilePath });
                Assert.False(LicenseCheck.CheckLicenseAsync(licence.Key).GetAwaiter().GetResult());
            }
        }

        [Fact]
        public void TheCacheKeepsALicencesLastCheck()
        {
            using (TestFolder folder = new TestFolder())
            {
                LicenseCache._cacheFolderPath = folder.Path;
                string name = LicenseCache.NormalizeFileName(Path.Combine(folder.Path, "premium.lic"));
                DateTime lastCheck = new DateTime(2026, 12, 1, 10, 30, 0, DateTimeKind.Local);

                Assert.Null(LicenseCache.Load(name));
                LicenseCache.Save(new CachedLicenseInfo { LastCheck = lastCheck }, name);

                Assert.Equal(lastCheck, LicenseCache.Load(name).LastCheck);
            }
        }
    }
}
