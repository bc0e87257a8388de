using System;
using System.Globalization;
using System.Windows.Forms;

namespace Privolix.PowerPoint.RegisterProduct.WinForms
{
    /// <summary>
    /// Reminds the user of the trial's days left, or tells that the licence has expired or has no
    /// uses left; its Register button opens the key form.
    /// </summary>
    public partial class FormNag : Form
    {
        /// <param name="message">What the nag says</param>
        /// <param name="canContinue">Whether OK lets the product go on without a key</param>
        public FormNag(string message, bool canContinue)
        {
            InitializeComponent();
            this.lblMessage.Text = message;
            this.btnOk.Visible = canContinue;
        }

        /// <summary>
        /// Shows the days left in the trial.
        /// </summary>
        /// <returns>True when OK is pressed or a key is registered</returns>
        public static bool ShowNag(int numberOfDaysRemaining)
        {
            return Show(string.Format(CultureInfo.CurrentCulture, "Your trial period has {0} days remaining.", numberOfDaysRemaining), true);
        }

        /// <summary>
        /// Tells that the trial or licence has expired.
        /// </summary>
        /// <returns>True when a key is registered</returns>
        public static bool ShowExpiredNag()
        {
            return Show("Your trial period or licence has expired. Please register to go on using the product.", false);
        }

        /// <summary>
        /// Tells that the licence has no uses left.
        /// </summary>
        /// <returns>True when a key is registered</returns>
        public static bool ShowNoUsesRemainingNag()
        {
            return Show("Your licence has no uses remaining. Please register to go on using the product.", false);
        }

        private static bool Show(string message, bool canContinue)
        {
            using (FormNag nag = new FormNag(message, canContinue))
            {
                return nag.ShowDialog() == DialogResult.OK;
            }
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            if (FormRegister.ShowKeyForm())
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
