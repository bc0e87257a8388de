/*
 * Runs UpdateInstaller.InstallUpdate on a fresh product folder whose version.txt reads 1.0, using
 * updater assemblies compiled by TestServer. Afterwards the folder is checked: an update that
 * verifies writes its version and leaves no backup folder, one that fails verification is rolled
 * back to 1.0, and an assembly signed with an unrelated key throws SecurityException.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using Privolix.PowerPoint.Products.ProductUpdates;
using Xunit;

namespace Privolix.Tests.Products
{
#pragma warning disable 612
    public class ProductUpdateTests
    {
        private static string NewProductFolder()
        {
            string folder = TestStore.NewFolder();
            File.WriteAllText(Path.Combine(folder, "version.txt"), "1.0");
            return folder;
        }

        [Fact]
        public void AnUpdateSignedAsTheProductsRunsWithBackupAndCleansUp()
        {
            string folder = NewProductFolder();
            string message;
            Assert.True(UpdateInstaller.InstallUpdate(folder, TestServer.UpdaterAssemblyFile("2.0", true), out message));

            Assert.Equal("2.0", File.ReadAllText(Path.Combine(folder, "version.txt")));
            Assert.Contains("SampleUpdater", message);
            Assert.False(Directory.Exists(Path.Combine(folder, "PRIVOLIXUpdateBackup")));
        }

        [Fact]
        public void AFailedUpdateIsRestoredFromItsBackup()
        {
            string folder = NewProductFolder();
            string message;
            // VerifyUpdate answers false, so although PerformUpdate writes 2.1, the result is
            // false and version.txt, listed by FilesToBackup, is restored to 1.0.
            Assert.False(UpdateInstaller.InstallUpdate(folder, TestServer.UpdaterAssemblyFile("2.1", false), out message));

            Assert.Equal("1.0", File.ReadAllText(Path.Combine(folder, "version.txt")));
        }

        [Fact]
        public void AnUpdateSignedOtherwiseIsRefused()
        {
            string folder = NewProductFolder();
            byte[] keyPair;
            // A new 1024-bit key pair is exported with its private part, so it can be used to
            // sign.
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(1024))
            {
                keyPair = key.ExportCspBlob(true);
            }
            // Compiled with no references, this assembly carries no updater at all; only its
            // signature matters.
            string signed = TestServer.Compile("public class SignedElsewhere { }", keyPair);
            string message;
            Assert.Throws<SecurityException>(() => UpdateInstaller.InstallUpdate(folder, signed, out message));
            Assert.Equal("1.0", File.ReadAllText(Path.Combine(folder, "version.txt")));
        }
    }
#pragma warning restore 612
}
