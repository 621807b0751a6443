namespace AlleTo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool RememberChannel {
            get { return ((bool)this["RememberChannel"]); }
            set { this["RememberChannel"] = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::AlleTo.Channel CloseChannel {
            get { return ((global::AlleTo.Channel)this["CloseChannel"]); }
            set { this["CloseChannel"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public double DefaultVolume {
            get { return ((double)this["DefaultVolume"]); }
            set { this["DefaultVolume"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool UpdateWhenStart {
            get { return ((bool)this["UpdateWhenStart"]); }
            set { this["UpdateWhenStart"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool AutoChangeBKGround {
            get { return ((bool)this["AutoChangeBKGround"]); }
            set { this["AutoChangeBKGround"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool MiniShowInTask {
            get { return ((bool)this["MiniShowInTask"]); }
            set { this["MiniShowInTask"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool OpenAero {
            get { return ((bool)this["OpenAero"]); }
            set { this["OpenAero"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public bool RememberUserInfo {
            get { return ((bool)this["RememberUserInfo"]); }
            set { this["RememberUserInfo"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string UserID {
            get { return ((string)this["UserID"]); }
            set { this["UserID"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string UserPassword {
            get { return ((string)this["UserPassword"]); }
            set { this["UserPassword"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int BKGroundNo {
            get { return ((int)this["BKGroundNo"]); }
            set { this["BKGroundNo"] = value; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsSerializeAsAttribute(global::System.Configuration.SettingsSerializeAs.Binary)]
        public global::System.Net.CookieCollection LoginCookies {
            get { return ((global::System.Net.CookieCollection)this["LoginCookies"]); }
            set { this["LoginCookies"] = value; }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int CloseCate {
            get {
                return ((int)(this["CloseCate"]));
            }
            set {
                this["CloseCate"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int CloseNo {
            get {
                return ((int)(this["CloseNo"]));
            }
            set {
                this["CloseNo"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("华语")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string CloseName {
            get {
                return ((string)(this["CloseName"]));
            }
            set {
                this["CloseName"] = value;
            }
        }
    }
}
