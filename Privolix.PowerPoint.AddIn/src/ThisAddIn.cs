using Microsoft.Office.Interop.PowerPoint;

namespace Privolix.PowerPoint.AddIn
{
    /// <summary>
    /// The add-in PowerPoint loads: it holds PowerPoint's application and hands PowerPoint the
    /// ribbon.
    /// </summary>
    public partial class ThisAddIn
    {
        /// <summary>
        /// Starts the add-in in the application that loads it.
        /// </summary>
        /// <param name="application">The PowerPoint application</param>
        public ThisAddIn(Application application)
        {
            this.Application = application;
            Globals.ThisAddIn = this;
        }

        /// <summary>
        /// Gets the PowerPoint application the add-in runs in.
        /// </summary>
        public Application Application { get; private set; }

        /// <summary>
        /// Gives PowerPoint the object it asks for the ribbon's XML and callbacks.
        /// </summary>
        public Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new Ribbon();
        }
    }

    /// <summary>
    /// The add-in's global objects.
    /// </summary>
    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }

    /// <summary>
    /// Where the add-in is installed.
    /// </summary>
    internal static class GlobalFunctions
    {
        internal static string PowerPointHelperInstallationFolder
        {
            get { return System.IO.Path.GetDirectoryName(typeof(GlobalFunctions).Assembly.Location); }
        }
    }
}
