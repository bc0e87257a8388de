namespace Privolix.Framework.Client.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Privolix.Framework.Client.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon GenericIcon {
            get {
                object obj = ResourceManager.GetObject("GenericIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to download.
        /// </summary>
        internal static string ActionDownload {
            get {
                return ResourceManager.GetString("ActionDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checking for updates....
        /// </summary>
        internal static string CheckingForUpdatesMessage {
            get {
                return ResourceManager.GetString("CheckingForUpdatesMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Right-click the icon to {0}..
        /// </summary>
        internal static string RightClickToActionMessage {
            get {
                return ResourceManager.GetString("RightClickToActionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} update information.
        /// </summary>
        internal static string UpdateInformationMenuTitle {
            get {
                return ResourceManager.GetString("UpdateInformationMenuTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} {1} is ready to {2}.
        /// </summary>
        internal static string UpdateIsReadyToAction {
            get {
                return ResourceManager.GetString("UpdateIsReadyToAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updates are ready to {0}.
        /// </summary>
        internal static string UpdatesAreReadyToAction {
            get {
                return ResourceManager.GetString("UpdatesAreReadyToAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} {1}{2}.
        /// </summary>
        internal static string UpdatesAreReadyToActionInList {
            get {
                return ResourceManager.GetString("UpdatesAreReadyToActionInList", resourceCulture);
            }
        }
    }
}
