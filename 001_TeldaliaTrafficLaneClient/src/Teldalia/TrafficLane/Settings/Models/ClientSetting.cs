using System;

namespace Teldalia.TrafficLane.Settings.Models
{
    /// <summary>
    /// クライアントの設定です。名前と型はクライアントの Properties.Settings と同じで、
    /// SettingHelper が名前で相互にコピーします。ユーザー設定に XML で保存されます。
    /// </summary>
    [Serializable]
    public class ClientSetting
    {
        /// <summary>結果フォルダ</summary>
        public string ResultFolderPath { get; set; }

        /// <summary>結果フォルダ名に付ける日時の書式</summary>
        public string ResultFolderDateTimeFormat { get; set; }

        /// <summary>テンプレートマッチングの閾値 (%)</summary>
        public double TemplateMatchingThreshold { get; set; }

        /// <summary>良好とする閾値 (%)</summary>
        public double GoodThreshold { get; set; }

        /// <summary>注意とする閾値 (%)</summary>
        public double WarnThreshold { get; set; }

        /// <summary>色判定の閾値</summary>
        public double ColorThreshold { get; set; }

        /// <summary>AI の作業フォルダ</summary>
        public string AIWorkFolderPath { get; set; }

        /// <summary>AI 道路領域抽出モジュールのパス</summary>
        public string AIRoadAreaExePath { get; set; }

        /// <summary>AI 道路領域抽出モジュールの起動プログラムのパス</summary>
        public string AIRoadAreaStarterPath { get; set; }

        /// <summary>AI 評価モジュールのパス</summary>
        public string AIEvaluationExePath { get; set; }

        /// <summary>AI 評価モジュールの起動プログラムのパス</summary>
        public string AIEvaluationStarterPath { get; set; }

        /// <summary>AI モジュールのルートフォルダ</summary>
        public string AIModuleRootPath { get; set; }

        /// <summary>
        /// 同じ値を持つ複製を作ります（設定画面は複製を編集し、OK のときだけ戻します）。
        /// </summary>
        public ClientSetting Clone()
        {
            return (ClientSetting)MemberwiseClone();
        }
    }
}
