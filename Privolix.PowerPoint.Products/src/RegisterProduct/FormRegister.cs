using System;
using System.IO;
using System.Windows.Forms;
using Privolix.PowerPoint.Products;
using Privolix.PowerPoint.RegisterProduct.WinForms;
using Privolix.PowerPoint.ServerCore;

namespace Privolix.PowerPoint.RegisterProduct
{
    /// <summary>
    /// Registers the product with a key typed with the registered user's name, or starts its
    /// trial, and checks the licence on each start. The licence is a ProductsDataSet Licenses row
    /// kept as LicenseSerializer XML in the user's application data.
    /// </summary>
    public partial class FormRegister : Form
    {
        #region class definition
        /// <summary>Product codes a key must carry.</summary>
        internal const short ProductCode = 1;
        internal const short SubProductCode = 0;

        /// <summary>Days of the trial, counted from the first start.</summary>
        internal const short TrialDays = 30;

        private const string m_LicenseFolder = @"PRIVOLIX\PowerPoint Helper";
        private const string m_LicenseFileName = "License.xml";
        #endregion class definition

        #region constructors
        /// <param name="allowTrial">Whether the trial can still be started</param>
        public FormRegister(bool allowTrial)
        {
            InitializeComponent();
            this.btnTrial.Enabled = allowTrial;
        }
        #endregion constructors

        #region static methods
        /// <summary>
        /// Gets the path of the licence file.
        /// </summary>
        internal static string LicensePath
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), m_LicenseFolder.Replace('\\', Path.DirectorySeparatorChar));
                return Path.Combine(folder, m_LicenseFileName);
            }
        }

        /// <summary>
        /// Registers the product or uses the trial period, then checks the licence.
        /// </summary>
        /// <returns>True when the product may be used</returns>
        public static bool ShowRegistrationForm()
        {
            ProductsDataSet.LicensesRow license = LoadLicense();
            if (license == null)
            {
                using (FormRegister form = new FormRegister(true))
                {
                    if (form.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }
                }
                license = LoadLicense();
            }
            return CheckLicense(license);
        }

        /// <summary>
        /// Shows the form for a key alone, as the nags do.
        /// </summary>
        /// <returns>True when a valid key was registered</returns>
        internal static bool ShowKeyForm()
        {
            using (FormRegister form = new FormRegister(false))
            {
                return form.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>
        /// Checks the licence for this start: uses are counted down, days counted from the first
        /// start, a date compared with today, and a clock set back before the last start counts as
        /// expired. An expired licence, or one without uses left, shows its nag and is refused
        /// unless a valid key is registered from the nag.
        /// </summary>
        internal static bool CheckLicense(ProductsDataSet.LicensesRow license)
        {
            DateTime now = DateTime.Now;
            bool expired = now < license.LastLaunchTime;
            int daysRemaining = 0;
            switch ((PrivolixKeyGenerator.ExpirationType)license.Type)
            {
                case PrivolixKeyGenerator.ExpirationType.Uses:
                    if (license.Remaining <= 0)
                    {
                        return FormNag.ShowNoUsesRemainingNag() && CheckLicense(LoadLicense());
                    }
                    license.Remaining--;
                    break;
                case PrivolixKeyGenerator.ExpirationType.Days:
                    daysRemaining = license.Remaining - (now.Date - license.FirstStartTime.Date).Days;
                    expired |= daysRemaining <= 0;
                    break;
                case PrivolixKeyGenerator.ExpirationType.Date:
                    expired |= now > license.Expiration;
                    break;
            }
            if (expired)
            {
                return FormNag.ShowExpiredNag() && CheckLicense(LoadLicense());
            }

            license.LastLaunchTime = now;
            SaveLicense(license);
            if (license.IsRegistrationKeyTextNull())
            {
                return FormNag.ShowNag(daysRemaining);
            }
            return true;
        }

        /// <summary>
        /// Reads the licence file.
        /// </summary>
        /// <returns>The licence, or null when the product has none</returns>
        internal static ProductsDataSet.LicensesRow LoadLicense()
        {
            if (!File.Exists(LicensePath))
            {
                return null;
            }
            ProductsDataSet.LicensesDataTable table = new ProductsDataSet().Licenses;
            ProductsDataSet.LicensesRow license = LicenseSerializer.DeserializePerf(File.ReadAllText(LicensePath)).GenerateLicenseRow(table);
            table.AddLicensesRow(license);
            return license;
        }

        private static void SaveLicense(ProductsDataSet.LicensesRow license)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LicensePath));
            File.WriteAllText(LicensePath, new LicenseSerializer(license).ToString());
        }

        private static ProductsDataSet.LicensesRow NewLicense(PrivolixKeyGenerator.ExpirationType type, short remaining, DateTime expiration)
        {
            ProductsDataSet.LicensesRow license = new ProductsDataSet().Licenses.NewLicensesRow();
            license.LicenseUid = Guid.NewGuid();
            license.Type = (short)type;
            license.Remaining = remaining;
            license.Expiration = expiration;
            license.FirstStartTime = DateTime.Now;
            license.LastLaunchTime = DateTime.MinValue;
            return license;
        }
        #endregion static methods

        #region event handlers
        private void btnRegister_Click(object sender, EventArgs e)
        {
            DateTime expiredDate;
            int expiredDays;
            int expiredUses;
            PrivolixKeyGenerator.ExpirationType expirationType;
            Guid keyUid;
            if (!PrivolixKeyGenerator.VerifyKey(this.txtKey.Text.Trim(), this.txtUserName.Text, out expiredDate, out expiredDays, out expiredUses, out expirationType, ProductCode, SubProductCode, out keyUid))
            {
                MessageBox.Show(this, "The key is not valid for this user name.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            short remaining = (short)(expirationType == PrivolixKeyGenerator.ExpirationType.Uses ? expiredUses : expiredDays);
            ProductsDataSet.LicensesRow license = NewLicense(expirationType, remaining, expiredDate);
            license.RegistrationKey = keyUid;
            license.RegistrationKeyText = this.txtKey.Text.Trim();
            SaveLicense(license);
            this.DialogResult = DialogResult.OK;
        }

        private void btnTrial_Click(object sender, EventArgs e)
        {
            SaveLicense(NewLicense(PrivolixKeyGenerator.ExpirationType.Days, TrialDays, DateTime.MinValue));
            this.DialogResult = DialogResult.OK;
        }
        #endregion event handlers
    }
}
