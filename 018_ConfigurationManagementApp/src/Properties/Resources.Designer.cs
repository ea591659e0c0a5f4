namespace ConfigurationManagementApp.Properties {
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ConfigurationManagementApp.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   The logo printed at the top of each page (Resources/epm_pms_CMYK_pc.png, embedded as it is).
        /// </summary>
        internal static global::System.Drawing.Bitmap epm_pms_CMYK_pc {
            get {
                return new global::System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("ConfigurationManagementApp.Resources.epm_pms_CMYK_pc.png"));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to \ConfigurationManagementApp.exe.config.
        /// </summary>
        internal static string ConfigFile {
            get {
                return ResourceManager.GetString("ConfigFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SplashScreen.png.
        /// </summary>
        internal static string defaultSplashImage {
            get {
                return ResourceManager.GetString("defaultSplashImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to device_type.
        /// </summary>
        internal static string DeviceTypeSymbol {
            get {
                return ResourceManager.GetString("DeviceTypeSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arial.
        /// </summary>
        internal static string FntArial {
            get {
                return ResourceManager.GetString("FntArial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibri.
        /// </summary>
        internal static string FntCalibri {
            get {
                return ResourceManager.GetString("FntCalibri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HART.
        /// </summary>
        internal static string HART {
            get {
                return ResourceManager.GetString("HART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to .xml.
        /// </summary>
        internal static string hcfConfigEx {
            get {
                return ResourceManager.GetString("hcfConfigEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Id.
        /// </summary>
        internal static string Id {
            get {
                return ResourceManager.GetString("Id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A file name can't contain any of the following characters: .
        /// </summary>
        internal static string Invalid_FileName_Entry {
            get {
                return ResourceManager.GetString("Invalid_FileName_Entry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IsChecked.
        /// </summary>
        internal static string IsChecked {
            get {
                return ResourceManager.GetString("IsChecked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IsEnabled.
        /// </summary>
        internal static string IsEnabled {
            get {
                return ResourceManager.GetString("IsEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to manufacturer.
        /// </summary>
        internal static string ManufacturerSymbol {
            get {
                return ResourceManager.GetString("ManufacturerSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Model.
        /// </summary>
        internal static string Model {
            get {
                return ResourceManager.GetString("Model", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConfigurationManagementApp.SingleInstance.
        /// </summary>
        internal static string mutexId {
            get {
                return ResourceManager.GetString("mutexId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to name.
        /// </summary>
        internal static string NameAttribute {
            get {
                return ResourceManager.GetString("NameAttribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameter.
        /// </summary>
        internal static string Parameter {
            get {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Label.
        /// </summary>
        internal static string ParamLabel {
            get {
                return ResourceManager.GetString("ParamLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Symbol.
        /// </summary>
        internal static string ParamSymbol {
            get {
                return ResourceManager.GetString("ParamSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to \Database.
        /// </summary>
        internal static string PCDatabasePath {
            get {
                return ResourceManager.GetString("PCDatabasePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PCDirectoryPath.
        /// </summary>
        internal static string PCDirectoryPath {
            get {
                return ResourceManager.GetString("PCDirectoryPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to setting.
        /// </summary>
        internal static string SettingNode {
            get {
                return ResourceManager.GetString("SettingNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;+(?!(?:amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);).
        /// </summary>
        internal static string SpecialChars {
            get {
                return ResourceManager.GetString("SpecialChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to \SplashScreen.
        /// </summary>
        internal static string SplashScreenFolder {
            get {
                return ResourceManager.GetString("SplashScreenFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to tag.
        /// </summary>
        internal static string TagSymbol {
            get {
                return ResourceManager.GetString("TagSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to %LOCALAPPDATA%\Velledex\ConfigurationManagement.
        /// </summary>
        internal static string TocRepositoryPath {
            get {
                return ResourceManager.GetString("TocRepositoryPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Units.
        /// </summary>
        internal static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ValueLabel.
        /// </summary>
        internal static string ValueLabel {
            get {
                return ResourceManager.GetString("ValueLabel", resourceCulture);
            }
        }
    }
}
