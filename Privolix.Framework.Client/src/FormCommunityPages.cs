using System;
using System.Drawing;
using System.Windows.Forms;
using Privolix.Framework.Products;

namespace Privolix.Framework.Client
{
    /// <summary>
    /// A window showing a page of the update server: the community pages, with the user's login
    /// ticket, or an update's information.
    /// </summary>
    public class FormCommunityPages : Form
    {
        /// <summary>
        /// Community pages on the update server.
        /// </summary>
        private const string m_CommunityPagesAddress = "CommunityPages";

        private TextBox m_TextBoxAddress;
        private WebBrowser m_WebBrowserPage;

        /// <summary>
        /// Opens the community pages, logged on with the user's ticket.
        /// </summary>
        public FormCommunityPages()
            : this(Program.GenerateUrlWithLoginToken(new Uri(new Uri(ServerProxy.ServerUrl), m_CommunityPagesAddress).ToString()))
        {
        }

        /// <summary>
        /// Opens a page.
        /// </summary>
        /// <param name="url">Address of the page</param>
        public FormCommunityPages(string url)
        {
            this.m_TextBoxAddress = new TextBox();
            this.m_TextBoxAddress.Dock = DockStyle.Top;
            this.m_TextBoxAddress.ReadOnly = true;
            this.m_TextBoxAddress.Name = "m_TextBoxAddress";
            this.m_TextBoxAddress.Text = url;
            this.m_WebBrowserPage = new WebBrowser();
            this.m_WebBrowserPage.Dock = DockStyle.Fill;
            this.Controls.Add(this.m_WebBrowserPage);
            this.Controls.Add(this.m_TextBoxAddress);
            this.ClientSize = new Size(800, 600);
            this.Text = "PRIVOLIX Community Pages";
            this.m_WebBrowserPage.Navigate(url);
        }
    }
}
