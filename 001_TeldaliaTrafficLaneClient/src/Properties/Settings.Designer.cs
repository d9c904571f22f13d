namespace Teldalia.TrafficLane.Client.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("./Results/")]
        public string ResultFolderPath {
            get {
                return ((string)(this["ResultFolderPath"]));
            }

            set {
                this["ResultFolderPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ResultFolderDateTimeFormat {
            get {
                return ((string)(this["ResultFolderDateTimeFormat"]));
            }
            set {
                this["ResultFolderDateTimeFormat"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("40")]
        public double TemplateMatchingThreshold
        {
            get {
                return ((double)(this["TemplateMatchingThreshold"]));
            }

            set {
                this["TemplateMatchingThreshold"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public double GoodThreshold
        {
            get {
                return ((double)(this["GoodThreshold"]));
            }

            set {
                this["GoodThreshold"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public double WarnThreshold
        {
            get {
                return ((double)(this["WarnThreshold"]));
            }

            set {
                this["WarnThreshold"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public double ColorThreshold
        {
            get {
                return ((double)(this["ColorThreshold"]));
            }

            set {
                this["ColorThreshold"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"c:\rvwork")]
        public string AIWorkFolderPath {
            get {
                return ((string)(this["AIWorkFolderPath"]));
            }
            set {
                this["AIWorkFolderPath"] = value;
            }
        }


        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"./road_segmentation_noconsole\road_segmentation_noconsole.exe")]
        public string AIRoadAreaExePath
        {
            get {
                return ((string)(this["AIRoadAreaExePath"]));
            }
            set {
                this["AIRoadAreaExePath"] = value;
            }
        }


        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"AI_module\RoadAreaExtraction\ExecAI.exe")]
        public string AIRoadAreaStarterPath {
            get {
                return ((string)(this["AIRoadAreaStarterPath"]));
            }
            set {
                this["AIRoadAreaStarterPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"./RoadEvaluation_noconsole\RoadEvaluation_noconsole.exe")]
        public string AIEvaluationExePath
        {
            get {
                return ((string)(this["AIEvaluationExePath"]));
            }
            set{
                this["AIEvaluationExePath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"AI_module\RoadEvaluation\ExecAI.exe")]
        public string AIEvaluationStarterPath {
            get {
                return ((string)(this["AIEvaluationStarterPath"]));
            }
            set {
                this["AIEvaluationStarterPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"c:\rvwork")]
        public string AIModuleRootPath
        {
            get {
                return ((string)(this["AIModuleRootPath"]));
            }
            set {
                this["AIModuleRootPath"] = value;
            }
        }
    }
}
