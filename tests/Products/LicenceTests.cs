/*
 * Exercises the licence flow of FormRegister. Each test points XDG_DATA_HOME at a fresh folder,
 * writes or deletes the licence file, and then calls ShowRegistrationForm while a Dialogs script
 * clicks through the forms in the order they appear. The return value says whether the program may
 * run, the Seen list is searched for the text the dialogs showed, and LoadLicense reads back what
 * the flow stored. Trials by days, by uses and by date are covered, along with key verification
 * and the XML round trip of a licence row.
 */
using System;
using System.IO;
using Privolix.PowerPoint.Products;
using Privolix.PowerPoint.RegisterProduct;
using Privolix.PowerPoint.RegisterProduct.WinForms;
using Privolix.PowerPoint.ServerCore;
using Xunit;

namespace Privolix.Tests.Products
{
    /// <summary>
    /// xUnit creates one instance per test, so the constructor and Dispose bracket every single
    /// test.
    /// </summary>
    public class LicenceTests : IDisposable
    {
        public LicenceTests()
        {
            // TestStore.NewFolder also makes the new folder the current directory, so anything
            // stored under XDG_DATA_HOME lands in a folder private to this test.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestStore.NewFolder());
        }

        public void Dispose()
        {
            // Setting the variable to null removes it from the process environment, so later tests
            // see the default location again.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        }

        /// <summary>
        /// Writes a licence file as a previous run would have left it. LastLaunchTime is set equal
        /// to firstStart, so passing a future firstStart makes the stored last start later than the
        /// current time.
        /// </summary>
        private static void WriteLicence(PrivolixKeyGenerator.ExpirationType type, short remaining, DateTime firstStart, DateTime expiration)
        {
            // A row from a throwaway dataset is enough, because only its serialized text reaches
            // the file.
            ProductsDataSet.LicensesRow license = new ProductsDataSet().Licenses.NewLicensesRow();
            license.LicenseUid = Guid.NewGuid();
            license.Type = (short)type;
            license.Remaining = remaining;
            license.FirstStartTime = firstStart;
            license.LastLaunchTime = firstStart;
            license.Expiration = expiration;
            // The parent folder is created first because File.WriteAllText does not create
            // directories.
            Directory.CreateDirectory(Path.GetDirectoryName(FormRegister.LicensePath));
            File.WriteAllText(FormRegister.LicensePath, new LicenseSerializer(license).ToString());
        }

        [Fact]
        public void TheFirstStartOffersTheTrialAndEachStartNamesTheDaysLeft()
        {
            using (Dialogs dialogs = new Dialogs()
                .Then<FormRegister>(form => Dialogs.Click(form, "btnTrial"))
                .Then<FormNag>(nag => Dialogs.Click(nag, "btnOk")))
            {
                Assert.True(FormRegister.ShowRegistrationForm());
                // Seen[1] is the nag, the second dialog shown; index 0 holds the register form
                // where the trial was chosen.
                Assert.Contains(FormRegister.TrialDays + " days remaining", dialogs.Seen[1]);
            }
            ProductsDataSet.LicensesRow license = FormRegister.LoadLicense();
            Assert.Equal((short)PrivolixKeyGenerator.ExpirationType.Days, license.Type);
            Assert.True(license.IsRegistrationKeyTextNull());

            // With the licence now stored, only the nag appears, and closing it instead of
            // pressing OK makes the call return false.
            using (Dialogs dialogs = new Dialogs().Then<FormNag>(nag => Dialogs.Click(nag, "btnClose")))
            {
                Assert.False(FormRegister.ShowRegistrationForm());
            }
            using (Dialogs dialogs = new Dialogs().Then<FormRegister>(form => Dialogs.Click(form, "btnCancel")))
            {
                // Deleting the file makes this call behave like a first start again, so the
                // register form appears and Cancel refuses the run.
                File.Delete(FormRegister.LicensePath);
                Assert.False(FormRegister.ShowRegistrationForm());
            }
        }

        [Fact]
        public void TrialDaysCountFromTheFirstStart()
        {
            // The first start was 10 days ago, so with a TrialDays of 30 the nag must read 20 days
            // remaining.
            WriteLicence(PrivolixKeyGenerator.ExpirationType.Days, FormRegister.TrialDays, DateTime.Now.AddDays(-10), DateTime.MinValue);
            using (Dialogs dialogs = new Dialogs().Then<FormNag>(nag => Dialogs.Click(nag, "btnOk")))
            {
                Assert.True(FormRegister.ShowRegistrationForm());
                Assert.Contains((FormRegister.TrialDays - 10) + " days remaining", dialogs.Seen[0]);
            }

            // A first start exactly TrialDays ago leaves zero days, which already counts as
            // expired.
            WriteLicence(PrivolixKeyGenerator.ExpirationType.Days, FormRegister.TrialDays, DateTime.Now.AddDays(-FormRegister.TrialDays), DateTime.MinValue);
            using (Dialogs dialogs = new Dialogs().Then<FormNag>(nag => Dialogs.Click(nag, "btnClose")))
            {
                Assert.False(FormRegister.ShowRegistrationForm());
                Assert.Contains("expired", dialogs.Seen[0]);
            }
        }

        [Fact]
        public void AClockSetBackBeforeTheLastStartCountsAsExpired()
        {
            // The stored first and last start lie one day ahead, so the current time is earlier
            // than the last recorded start.
            WriteLicence(PrivolixKeyGenerator.ExpirationType.Days, FormRegister.TrialDays, DateTime.Now.AddDays(1), DateTime.MinValue);
            using (Dialogs dialogs = new Dialogs().Then<FormNag>(nag => Dialogs.Click(nag, "btnClose")))
            {
                Assert.False(FormRegister.ShowRegistrationForm());
                Assert.Contains("expired", dialogs.Seen[0]);
            }
        }

        [Fact]
        public void UsesAreCountedDownPerStart()
        {
            WriteLicence(PrivolixKeyGenerator.ExpirationType.Uses, 2, DateTime.Now, DateTime.MinValue);
            // Starting from 2 uses, each accepted start stores one fewer, so the loop expects 1
            // and then 0; the third start, with 0 left, must be refused.
            for (int remaining = 1; remaining >= 0; remaining--)
            {
                using (new Dialogs().Then<FormNag>(nag => Dialogs.Click(nag, "btnOk")))
                {
                    Assert.True(FormRegister.ShowRegistrationForm());
                }
                Assert.Equal(remaining, FormRegister.LoadLicense().Remaining);
            }
            using (Dialogs dialogs = new Dialogs().Then<FormNag>(nag => Dialogs.Click(nag, "btnClose")))
            {
                Assert.False(FormRegister.ShowRegistrationForm());
                Assert.Contains("no uses remaining", dialogs.Seen[0]);
            }
        }

        [Fact]
        public void ADateLicencePastItsDateIsRefused()
        {
            // For a Date licence only Expiration matters, and yesterday has passed; Remaining is
            // left at 0.
            WriteLicence(PrivolixKeyGenerator.ExpirationType.Date, 0, DateTime.Now.AddDays(-5), DateTime.Now.AddDays(-1));
            using (Dialogs dialogs = new Dialogs().Then<FormNag>(nag => Dialogs.Click(nag, "btnClose")))
            {
                Assert.False(FormRegister.ShowRegistrationForm());
                Assert.Contains("expired", dialogs.Seen[0]);
            }
        }

        [Fact]
        public void AWrongKeyIsRefusedWithAMessage()
        {
            // The key is refused, so a message box appears and the register form stays open for
            // the Cancel that ends the call.
            using (Dialogs dialogs = new Dialogs()
                .Then<FormRegister>(form =>
                {
                    Dialogs.Type(form, "txtUserName", "Ann Smith");
                    Dialogs.Type(form, "txtKey", "0F8FAD5B-D9CB-469F-A165-70867728950E");
                    Dialogs.Click(form, "btnRegister");
                })
                .ThenMessageBox()
                .Then<FormRegister>(form => Dialogs.Click(form, "btnCancel")))
            {
                Assert.False(FormRegister.ShowRegistrationForm());
            }
            // A refused key must leave no licence file behind.
            Assert.Null(FormRegister.LoadLicense());
        }

        [Fact]
        public void VerifyKeyRefusesKeysThatDontFitTheUserAndProduct()
        {
            DateTime date;
            int days;
            int uses;
            PrivolixKeyGenerator.ExpirationType type;
            Guid keyUid;
            string key = Guid.NewGuid().ToString();
            // A random GUID is refused, yet keyUid still comes back as that GUID, so the key text
            // is parsed before the checks fail.
            Assert.False(PrivolixKeyGenerator.VerifyKey(key, "Ann Smith", out date, out days, out uses, out type, FormRegister.ProductCode, FormRegister.SubProductCode, out keyUid));
            Assert.Equal(new Guid(key), keyUid);
            // The same key is also refused for another user name with product codes 2 and 3.
            Assert.False(PrivolixKeyGenerator.VerifyKey(key, "Bob", out date, out days, out uses, out type, 2, 3, out keyUid));
            Assert.False(PrivolixKeyGenerator.VerifyKey("not a key", "Ann Smith", out date, out days, out uses, out type, FormRegister.ProductCode, FormRegister.SubProductCode, out keyUid));
        }

        [Fact]
        public void ALicenceRowRoundTripsThroughItsXml()
        {
            // The table is kept because GenerateLicenseRow builds its copy on the table it is
            // given.
            ProductsDataSet.LicensesDataTable table = new ProductsDataSet().Licenses;
            ProductsDataSet.LicensesRow license = table.NewLicensesRow();
            license.LicenseUid = Guid.NewGuid();
            license.ProductUid = Guid.NewGuid();
            license.Type = (short)PrivolixKeyGenerator.ExpirationType.Date;
            license.Expiration = new DateTime(2031, 5, 6, 7, 8, 9);
            license.RegistrationKeyText = "text";

            string xml = new LicenseSerializer(license).ToString();
            // Both readers, Deserialize and DeserializePerf, must rebuild the same row from the
            // same XML.
            foreach (LicenseSerializer read in new[] { LicenseSerializer.Deserialize(xml), LicenseSerializer.DeserializePerf(xml) })
            {
                ProductsDataSet.LicensesRow copy = read.GenerateLicenseRow(table);
                Assert.Equal(license.LicenseUid, copy.LicenseUid);
                Assert.Equal(license.ProductUid, copy.ProductUid);
                Assert.Equal(license.Type, copy.Type);
                Assert.Equal(license.Expiration, copy.Expiration);
                Assert.Equal(license.RegistrationKeyText, copy.RegistrationKeyText);
                // UserUid was never set, so it must still be null after the round trip.
                Assert.True(copy.IsUserUidNull());
            }
        }
    }
}
