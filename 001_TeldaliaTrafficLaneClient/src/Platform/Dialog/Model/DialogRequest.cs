using System;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Client.Platform.Dialog.ViewModel;
using Microsoft.WindowsAPICodePack.Dialogs;
using OpenCvSharp;

namespace Teldalia.TrafficLane.Client.Platform.Dialog.Model
{
    /// <summary>
    /// 画面遷移時に必要な情報を保持したリクエストの基底クラスです。
    /// </summary>
    public abstract class DialogRequest
    {
        /// <summary>
        /// 画面遷移後のウィンドウ名を取得、設定します。
        /// </summary>
        public string Title { get; set; }
    }

    /// <summary>
    /// メッセージダイアログを生成するための必要な情報を保持したリクエストです。
    /// </summary>
    public class MessageBoxRequest : DialogRequest, IReturn<MessageBoxResponse>
    {
        /// <summary>
        /// メッセージボックスの本文を取得、設定します。
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// エラー時に表示するメッセージボックスかを取得、設定します。
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// メッセージボックスの画面に表示するボタンの種類を取得、設定します。
        /// </summary>
        public System.Windows.MessageBoxButton? Button { get; set; }
    }

    /// <summary>
    /// メッセージダイアログを生成した、結果応答情報を保持したレスポンスです。
    /// </summary>
    public class MessageBoxResponse
    {
        /// <summary>
        /// メッセージボックスの結果値を取得、設定します。
        /// </summary>
        public System.Windows.MessageBoxResult Result { get; set; }
    }

    /// <summary>
    /// フォルダ選択ダイアログを生成するための必要な情報を保持したリクエストです。
    /// </summary>
    public class FolderPickerDialogRequest : DialogRequest, IReturn<FolderPickerDialogResponse>
    {
        /// <summary>
        /// フォルダ管理ダイアログの初期表示パスを取得、設定します。
        /// </summary>
        public string InitialFolder { get; set; }
    }

    /// <summary>
    /// フォルダ選択ダイアログを生成した、結果応答情報を保持したレスポンスです。
    /// </summary>
    public class FolderPickerDialogResponse
    {
        /// <summary>
        /// フォルダ選択ダイアログの結果値を取得、設定します。
        /// </summary>
        public CommonFileDialogResult Result { get; set; }

        /// <summary>
        /// 選択したファイル又はフォルダの名称を取得、設定します。
        /// </summary>
        public string FileName { get; set; }
    }
    
    /// <summary>
    /// OpenCvの名前付きウィンドウを生成するための必要な情報を保持したリクエストです。
    /// </summary>
    public class CvNamedWindowRequest : DialogRequest, IReturn<CvNamedWindowResponse>
    {
        /// <summary>
        /// OpenCvの名前付きウィンドウのサイズ変更可否を取得、設定します。
        /// </summary>
        public WindowFlags WindowMode { get; set; }

        /// <summary>
        /// OpenCvの名前付きウィンドウに表示する画像を取得、設定します。
        /// </summary>
        public Mat Image { get; set; }

    }

    /// <summary>
    /// OpenCvの名前付きウィンドウを生成した、結果応答情報を保持したレスポンスです。
    /// </summary>
    public class CvNamedWindowResponse
    {
    }

    /// <summary>
    /// OpenCvの名前付きウィンドウのプロパティを取得するために必要な情報を保持したリクエストです。
    /// </summary>
    public class CvNamedWindowPropertyRequest : DialogRequest, IReturn<CvNamedWindowPropertyResponse>
    {
        /// <summary>
        /// OpenCvの名前付きウィンドウのプロパティを取得、設定します。
        /// </summary>
        public WindowPropertyFlags PropertyId { get; set; }
    }

    /// <summary>
    /// OpenCvの名前付きウィンドウのプロパティを取得するための必要な結果応答情報を保持したレスポンスです。
    /// </summary>
    public class CvNamedWindowPropertyResponse
    {
        /// <summary>
        /// OpenCvの名前付きウィンドウのプロパティ値を取得、設定します。
        /// </summary>
        public double Property { get; set; }
    }
    
    /// <summary>
    /// OpenCvの名前付きウィンドウを破棄するために必要な情報を保持したリクエストです。
    /// </summary>
    public class CvNamedWindowDisposeRequest : DialogRequest, IReturn<CvNamedWindowDisposeResponse>
    {
        /// <summary>
        /// OpenCvの名前付きウィンドウに表示する画像を取得、設定します。
        /// </summary>
        public Mat Image { get; set; }
    }

    /// <summary>
    /// OpenCvの名前付きウィンドウを破棄するための必要な結果応答情報を保持したレスポンスです。
    /// </summary>
    public class CvNamedWindowDisposeResponse
    {
    }
    
    /// <summary>
    /// ViewModelに定義された命令を呼出して、任意のViewを表示するために必要な情報を保持したリクエストです。
    /// </summary>
    public class ViewModelDialogRequest : DialogRequest, IReturn<ViewModelDialogResponse>
    {
        /// <summary>
        /// 画面遷移したいボタンなどが記述してある、<see cref="ViewModel"/>の型名を取得、設定します。
        /// </summary>
        public Type ViewModelType { get; set; }

        /// <summary>
        /// 遷移先の<see cref="ViewModel"/>で保持しているプロパティをラップする箱を取得、設定します。
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// モーダル開始フラグを取得、設定します。
        /// <para>モーダルとは、ダイアログ呼出し元の画面表示をロックする表示メソッドのことです。</para>
        /// </summary>
        public bool IsModal { get; set; }

        /// <summary>
        /// ダイアログとして呼び出す画面の幅を取得、設定します。
        /// </summary>
        public int? Width { get; set; }

        /// <summary>
        /// ダイアログとして呼び出す画面の高さを取得、設定します。
        /// </summary>
        public int? Height { get; set; }
    }

    /// <summary>
    /// ViewModelに定義された命令を呼出して、任意のViewを表示した結果応答情報を保持したレスポンスです。
    /// </summary>
    public class ViewModelDialogResponse
    {
        /// <summary>
        /// モーダル表示の場合、OKボタン等が押されたかどうかを判定するフラグを取得、設定します。
        /// </summary>
        public bool? IsAccepted { get; set; }

        /// <summary>
        /// 画面遷移先で何等かの理由で取得した値を取得、設定します。
        /// <para>Responseにタイプセーフティな制約は付与されていない理由は、
        /// <see cref="ViewModelDialogRequest.ViewModelType"/>から任意の<see cref="ViewModel"/>の振る舞いを指定できるからです。</para>
        /// </summary>
        public object Result { get; set; }
    }

    /// <summary>
    /// 設定ダイアログを生成するための必要な情報を保持したリクエストです。
    /// </summary>
    public class SettingDialogRequest : DialogRequest, IReturn<SettingDialogResponse>
    {

    }
    /// <summary>
    /// 設定ダイアログを生成した、結果応答情報を保持したレスポンスです。
    /// </summary>
    public class SettingDialogResponse
    {
        /// <summary>
        /// 呼び出し、応答の成功有無を取得、設定します。
        /// </summary>
        public bool? IsAccepted { get; set; }
    }
    
    /// <summary>
    /// 選択したフォルダの情報を格納したオブジェクトを表現するクラスです。
    /// </summary>
    public class PictureFolder
    {
        /// <summary>
        /// フォルダの作成日時を取得、設定します。
        /// </summary>
        public DateTime? CreationTime { get; set; }

        /// <summary>
        /// フォルダ画像を取得、設定します。
        /// </summary>
        public System.Windows.Media.ImageSource Icon { get; set; }

        /// <summary>
        /// フォルダパスを取得、設定します。
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ターゲットパスを取得、設定します。
        /// </summary>
        public string TargetPath { get; set; }
    }
}
