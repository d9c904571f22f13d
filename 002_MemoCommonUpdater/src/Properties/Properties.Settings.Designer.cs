namespace MemoCommonUpdater.Properties {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Configuration;
    using System.Runtime.CompilerServices;

    [CompilerGenerated]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public Settings()
        {
        }
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e)
        {
        }
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
        }
        public static global::MemoCommonUpdater.Properties.Settings Default
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return defaultInstance;
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("http://localhost:50749/UpdateProviderService.svc")]
        public string ServiceURL
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["ServiceURL"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("memo")]
        public string AppID
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["AppID"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("Main.exe")]
        public string MainAppPath
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["MainAppPath"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("")]
        public string LatestUpdateDate
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["LatestUpdateDate"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("524288")]
        public int DownloadDataPartSize
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return ((int)(this["DownloadDataPartSize"]));
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("..\\展開先テスト")]
        public string DeployPath
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["DeployPath"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("True")]
        public bool UseWebBrowser
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return ((bool)(this["UseWebBrowser"]));
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("file:///C:/UpdateTest/html/memo/index.htm")]
        public string InfoPageUrl
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["InfoPageUrl"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("False")]
        public bool IsDebugMode
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return ((bool)(this["IsDebugMode"]));
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("(TempDir)")]
        public string TempExtractPath
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["TempExtractPath"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("teldalia.png")]
        public string LogoImage
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["LogoImage"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("#e5f2ff")]
        public string BackgroundColor
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["BackgroundColor"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("#000000")]
        public string ForeColor
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["ForeColor"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("システムアップデート")]
        public string WindowTitle
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["WindowTitle"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("アップデートがあります。")]
        public string WindowMessage
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["WindowMessage"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("False")]
        public bool ShowControlBox
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return ((bool)(this["ShowControlBox"]));
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("..\\bin\\SQLTool.exe")]
        public string SQLToolPath
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["SQLToolPath"]);
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("60")]
        public int SQLToolMaxWaitSeconds
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return ((int)(this["SQLToolMaxWaitSeconds"]));
            }
        }

        [ApplicationScopedSettingAttribute]
        [DebuggerNonUserCodeAttribute]
        [DefaultSettingValueAttribute("")]
        public string BackgroundImage
        {
            [DebuggerNonUserCode]
            [CompilerGenerated]
            get
            {
                return (string)(this["BackgroundImage"]);
            }
        }
    }
}
