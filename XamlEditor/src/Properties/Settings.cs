/*
 * Exposes per-user application settings: the last opened file, a StringCollection named
 * ResentFiles and the last about-box version shown. Every property reads and writes the base class
 * indexer under its own name. Default hands out one shared instance wrapped by Synchronized, so it
 * can be used from several threads.
 */
namespace XamlEditor.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        /// <summary>
        /// Created once per application domain and shared through Default.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastOpenFile {
            get {
                // The indexer key must match the property name exactly.
                return ((string)(this["LastOpenFile"]));
            }
            set {
                this["LastOpenFile"] = value;
            }
        }
        
        /// <summary>
        /// Unlike the two string settings, this one has no DefaultSettingValue attribute.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection ResentFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ResentFiles"]));
            }
            set {
                this["ResentFiles"] = value;
            }
        }
                
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string LastShownAboutBoxVersion {
            get {
                return ((string)(this["LastShownAboutBoxVersion"]));
            }
            set {
                this["LastShownAboutBoxVersion"] = value;
            }
        }
    }
}
