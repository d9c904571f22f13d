namespace Teldalia.TrafficLane.Client.Main.Model.Enum
{
    /// <summary>
    /// 診断画面の状態です。フォルダ選択から診断完了まで、この順に進みます。
    /// </summary>
    public enum CheckStatus
    {
        /// <summary>画像フォルダの選択待ち</summary>
        SelectingFolder,

        /// <summary>画像の読み込み中</summary>
        LoadingImages,

        /// <summary>区画線の色など、診断条件の設定中</summary>
        SettingLineOption,

        /// <summary>実行待ち</summary>
        ReadyToRun,

        /// <summary>診断の実行中</summary>
        Running,

        /// <summary>診断の完了</summary>
        Finished,
    }
}
