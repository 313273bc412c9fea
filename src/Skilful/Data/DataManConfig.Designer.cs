namespace Skilful.Data {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class DataManConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static DataManConfig defaultInstance = ((DataManConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DataManConfig())));
        
        public static DataManConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DataSourceLibraries {
            get {
                return ((string)(this["DataSourceLibraries"]));
            }
            set {
                this["DataSourceLibraries"] = value;
            }
        }
    }
}
