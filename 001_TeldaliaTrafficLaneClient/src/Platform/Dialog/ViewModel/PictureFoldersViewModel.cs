/*
 * Backs a folder browser in which the user picks a folder holding images of a supported type. Each
 * assignment to ParentFolder rebuilds Entities with an "up" entry first, followed by subfolders
 * and folder shortcuts, newest first. Selection, double-click-style navigation and the system
 * folder picker all validate the chosen folder with ContainsImage. On success they store the path
 * in Result and set IsValidFolderSelected to true. OnInitialized must run first, because it
 * creates the three shortcut commands and loads the Desktop as the starting folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using NLog;
using Microsoft.WindowsAPICodePack.Dialogs;
using Teldalia.Utility.Icon;
using Teldalia.Utility.IO.Helpers;
using Teldalia.Utility.IO.Models.Enums;
using Teldalia.TrafficLane.Client.Platform.Check;
using Teldalia.TrafficLane.Client.Platform.Command;
using Teldalia.TrafficLane.Client.Platform.Dialog.Model;
using Teldalia.TrafficLane.Client.Platform.ViewModel;

namespace Teldalia.TrafficLane.Client.Platform.Dialog.ViewModel
{
    /// <summary>
    /// 診断するフォルダを選択するViewModelです。
    /// </summary>
    public class PictureFoldersViewModel : EntityCollectionViewModel<PictureFolder>, IHasResultViewModel
    {
        /// <summary>
        /// ロガー名です。
        /// </summary>
        private const string LoggerName = "Exceptions";

        /// <summary>
        /// Read and permission failures are logged to the "Exceptions" logger instead of being
        /// surfaced to the user.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(LoggerName);

        /// <summary>
        /// 結果のフォルダ名に付与するsuffix（接尾辞）です。
        /// </summary>
        private const string ResultSuffix = " 診断結果";

        /// <summary>
        /// Only the property setters below write these backing fields. Writing parentFolder
        /// directly would skip the list rebuild.
        /// </summary>
        private string parentFolder;
        private bool topmost;
        private bool? isValidFolderSelected;

        #region Binding Source

        /// <summary>
        /// フォルダのパスを取得、又は設定します。
        /// </summary>
        public string ParentFolder
        {
            get => this.parentFolder;
            // Every assignment rebuilds Entities from disk, even when the value is unchanged.
            set => SetParentFolderProperty(ref this.parentFolder, value);
        }

        /// <summary>
        /// 最前面であるか取得、又は設定します。
        /// </summary>
        public bool Topmost
        {
            get => this.topmost;
            set => SetProperty(ref this.topmost, value);
        }

        /// <summary>
        /// ファルダ選択の成功有無を取得、又は設定します。
        /// </summary>
        public bool? IsValidFolderSelected
        {
            get => this.isValidFolderSelected;
            // This is set to true only after a folder passes the image check; it is never set to
            // false here.
            set => SetProperty(ref this.isValidFolderSelected, value);
        }

        /// <summary>
        /// 選択したフォルダのパスを取得、又は設定します。
        /// </summary>
        public object Result { get; set; }

        #endregion

        #region Command

        /// <summary>
        /// デスクトップフォルダに変更するCommandです。
        /// </summary>
        public IActionCommand DesktopCommand { get; private set; }

        /// <summary>
        /// ドキュメントフォルダに変更するCommandです。
        /// </summary>
        public IActionCommand DocumentCommand { get; private set; }

        /// <summary>
        /// ピクチャフォルダに変更するCommandです。
        /// </summary>
        public IActionCommand PictureCommand { get; private set; }

        /// <summary>
        /// 診断フォルダを選択可能であるかを取得します。
        /// </summary>
        public bool IsSelectEnabled
        {
            get
            {
                // SelectedEntity can be null, for instance after the list is cleared, so both
                // reads use null propagation and a missing name disables selection.
                var selectedEntityName = SelectedEntity?.Name;
                var targetPath = SelectedEntity?.TargetPath;
                if (string.IsNullOrWhiteSpace(selectedEntityName)) return false;

                // 「上のフォルダへ」である場合は、このパスに対するフォルダ診断は行われない
                if (selectedEntityName == FormatContainingFolderName(GetContainingFolderInfo(ParentFolder)?.Name)) return false;

                // ショートカットの場合はリンク先のパスを確認する
                var validPath = Path.Combine(ParentFolder, selectedEntityName);
                // For a shortcut, TargetPath is an existing directory and is checked directly. For
                // ordinary subfolders TargetPath is null, so the name is combined with
                // ParentFolder. Each evaluation of this getter reads the disk.
                return ContainsImage(new DirectoryInfo(Directory.Exists(targetPath) ? targetPath : validPath));
            }
        }

        #endregion

        /// <summary>
        /// The service is supplied by composition through MEF; only its SupportedExtensions list is
        /// used, inside ContainsImage.
        /// </summary>
        [Import]
        private ICheckService CheckService { get; set; }

        #region Public Method

        /// <summary>
        /// 現在のファイル/フォルダパス一覧から、ピクトフォルダのパスを選択します。
        /// </summary>
        public void SelectPictureFolder()
        {
            // SelectedEntity is dereferenced without a null check, so a folder entry must be
            // selected before this is called.
            var selectedTargetPath = SelectedEntity.TargetPath;
            var selectedPath = Directory.Exists(selectedTargetPath) ? selectedTargetPath : Path.Combine(ParentFolder, SelectedEntity.Name);

            // 過去に診断されたフォルダとして取得されるので補正する
            if (selectedPath.EndsWith(ResultSuffix))
            {
                // A folder whose name ends in the suffix is replaced by its parent. For example,
                // "D:\Pics\Lane1 診断結果" becomes "D:\Pics".
                selectedPath = Path.GetDirectoryName(selectedPath);
            }

            if (!this.ContainsImage(new DirectoryInfo(selectedPath)))
            {
                this.DialogService.NavigateTo(new MessageBoxRequest { Message = "選択したフォルダに画像がありません。", IsError = true, });
                return;
            }

            // Result and the success flag are written only after validation passes, so a rejected
            // folder leaves both unchanged.
            this.Result = selectedPath;
            this.IsValidFolderSelected = true;
        }

        /// <summary>
        /// フォルダ選択ダイアログを表示し、ピクトフォルダのパスを選択します。
        /// </summary>
        public void SelectPictureFolderWithDialog()
        {
            // Topmost is lowered while the system picker is open and restored afterwards, so that
            // the picker is not kept behind this window.
            Topmost = false;
            var dialogResponse = this.DialogService.NavigateTo(new FolderPickerDialogRequest { Title = "診断する画像のフォルダを選択してください" });
            Topmost = true;

            // On cancel, the method returns without touching Result or IsValidFolderSelected.
            if (dialogResponse.Result != CommonFileDialogResult.Ok) return;

            if (!this.ContainsImage(new DirectoryInfo(dialogResponse.FileName)))
            {
                Topmost = false;
                this.DialogService.NavigateTo(new MessageBoxRequest { Message = "選択したフォルダに画像がありません。", IsError = true, });
                Topmost = true;
                return;
            }

            this.Result = dialogResponse.FileName;
            this.IsValidFolderSelected = true;
        }

        /// <summary>
        /// <see cref="ParentFolder"/>上位のフォルダのパスに更新します。
        /// </summary>
        public void UpdateParentFolder()
        {
            var selectedEntityName = SelectedEntity?.Name;
            if (string.IsNullOrWhiteSpace(selectedEntityName)) return;
            var directory = GetContainingFolderInfo(ParentFolder);
            // When the selection is the formatted "up" entry, navigation goes to the parent
            // directory. Its name matches only the text produced by FormatContainingFolderName for
            // the current folder.
            if (selectedEntityName == FormatContainingFolderName(directory?.Name))
            {
                ParentFolder = directory.FullName;
                return;
            }

            var targetPath = SelectedEntity?.TargetPath;

            // ショートカットの場合はリンク先のパスに遷移する
            ParentFolder = Directory.Exists(targetPath) ? targetPath : Path.Combine(ParentFolder, selectedEntityName);
        }

        #endregion

        #region Override Method

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            // Environment.SpecialFolder.Personal is the Documents folder.
            this.DesktopCommand = BuildCommand(Environment.SpecialFolder.Desktop);
            this.DocumentCommand = BuildCommand(Environment.SpecialFolder.Personal);
            this.PictureCommand = BuildCommand(Environment.SpecialFolder.MyPictures);

            // The commands are assigned after construction through private setters, so change
            // notifications are raised for the bindings to pick them up.
            OnPropertyChanged(nameof(this.DesktopCommand));
            OnPropertyChanged(nameof(this.DocumentCommand));
            OnPropertyChanged(nameof(this.PictureCommand));

            // 初期フォルダをデスクトップに指定
            this.DesktopCommand.Execute(null);

            // 最前面開始
            this.Topmost = true;
        }

        /// <inheritdoc />
        protected override void OnSelectedEntityChanged()
        {
            // IsSelectEnabled has no backing field, so it is recomputed by announcing a change
            // whenever the selection changes.
            OnPropertyChanged(nameof(IsSelectEnabled));
        }

        #endregion

        private ActionCommand BuildCommand(Environment.SpecialFolder specialFolder)
        {
            // The lambda captures specialFolder, so each command resolves its own folder path at
            // the moment it runs.
            return new ActionCommand { ExecuteOverride = _ => { ParentFolder = Environment.GetFolderPath(specialFolder); } };
        }

        /// <summary>
        /// <see cref="ParentFolder"/>フォルダのパスを設定するための共通メソッドです。
        /// </summary>
        /// <param name="storage"><see cref="ParentFolder"/>に格納されているフォルダのパスです。</param>
        /// <param name="value"><see cref="ParentFolder"/>に設定する値です。</param>
        /// <param name="propertyName">呼出し元の変数名です。</param>
        private void SetParentFolderProperty(ref string storage, string value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The stored value changes before the rebuild, so a failed rebuild still leaves
            // ParentFolder pointing at the new path.
            SetProperty(ref storage, value, propertyName);

            // ファイル/フォルダパスに変更があった場合はFilesの中身を更新する
            try
            {
                this.IsBusy = true;

                // The list is cleared first; a path that does not exist therefore ends up with an
                // empty list and no "up" entry.
                this.Entities.Clear();

                if (Directory.Exists(storage))
                {
                    // ParentFolderのフォルダの上位フォルダを作成
                    var containingFolderInfo = GetContainingFolderInfo(storage);
                    // A root such as "C:\" has no parent, so GetContainingFolderInfo returns null
                    // and no "up" entry is added.
                    if (containingFolderInfo != null)
                    {
                        this.Entities.Add(new PictureFolder
                        {
                            Icon = IconReader.GetFolderIcon(IconReader.IconSize.SystemIconSize, IconReader.FolderType.Open,
                                containingFolderInfo.FullName),
                            Name = FormatContainingFolderName(containingFolderInfo.Name),
                        });
                    }

                    // 下層フォルダを作成
                    var pictureFolders = GetPictureFolders(storage);
                    // The "up" entry was added before sorting and stays first. GetPictureFolders
                    // is lazy, so a permission error while enumerating surfaces here, inside the
                    // try block.
                    var orderedFolders = pictureFolders.OrderByDescending(x => x.CreationTime);
                    foreach (var pictureFolder in orderedFolders)
                    {
                        this.Entities.Add(pictureFolder);
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // A folder that cannot be read keeps only the "up" entry, so the user can go back.
                Logger.Error($"[{e.GetType()}] Folder path: {storage}{Environment.NewLine}{e.Message}{Environment.NewLine}{e.StackTrace}");
            }
            finally
            {
                // IsBusy is cleared in finally so the busy state is released even when enumeration
                // throws.
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// 指定したフォルダに画像が存在するかを取得します。
        /// </summary>
        /// <param name="directoryInfo">チェック対象のフォルダ情報です。</param>
        /// <returns>画像が存在するかを示すフラグです。</returns>
        private bool ContainsImage(DirectoryInfo directoryInfo)
        {
            try
            {
                // Only files directly in the folder are checked, and extensions are lowercased
                // first, so ".JPG" matches an entry ".jpg". A folder holding images only in
                // subfolders returns false.
                return directoryInfo.GetFiles().Any(x => this.CheckService.SupportedExtensions.Contains(x.Extension.ToLower()));
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.Error($"[{e.GetType()}] Folder path: {directoryInfo.FullName}{Environment.NewLine}{e.Message}{Environment.NewLine}{e.StackTrace}");
            }

            // Reached only after an access failure, which therefore counts as "no images".
            return false;
        }

        /// <summary>
        /// <see cref="ParentFolder"/>の上位のフォルダ情報を取得します。
        /// </summary>
        /// <param name="path">上位のフォルダ情報を取得したい<see cref="ParentFolder"/>のパスです。</param>
        /// <returns><see cref="ParentFolder"/>の上位のフォルダ情報です。</returns>
        private DirectoryInfo GetContainingFolderInfo(string path)
        {
            var containingFolderPath = Path.GetDirectoryName(path);
            // Path.GetDirectoryName returns null for a root path, and that case becomes a null
            // result.
            return !string.IsNullOrEmpty(containingFolderPath) ? new DirectoryInfo(containingFolderPath) : null;
        }

        /// <summary>
        /// フォルダの<see cref="ParentFolder"/>が保持する上位のフォルダ名を整えます。
        /// </summary>
        /// <param name="folderName"><see cref="ParentFolder"/>が保持する上位のフォルダ名です。</param>
        /// <returns>整形されたフォルダ名です。</returns>
        private string FormatContainingFolderName(string folderName)
        {
            // For example, "Pics" becomes 上のフォルダ "Pics" へ. A null or empty name gives an empty
            // string, and a blank selected name is already rejected before any comparison.
            return !string.IsNullOrEmpty(folderName) ? $"上のフォルダ \"{folderName}\" へ" : string.Empty;
        }

        /// <summary>
        /// 指定したフォルダに含まれる、診断を行うにふさわしいフォルダ群を取得します。
        /// </summary>
        /// <param name="storage"><see cref="ParentFolder"/>に格納されているフォルダのパスです。</param>
        /// <returns>指定したフォルダに含まれる<see cref="PictureFolder"/>のコレクションです。</returns>
        private IEnumerable<PictureFolder> GetPictureFolders(string storage)
        {
            // Real subfolders are yielded first with no TargetPath; callers combine their Name
            // with ParentFolder to get the full path.
            foreach (var directory in Directory.EnumerateDirectories(storage).Select(x => new DirectoryInfo(x)))
            {
                // 指定したフォルダから、フォルダを検索し、返却する
                yield return new PictureFolder
                {
                    Icon = IconReader.GetFolderIcon(IconReader.IconSize.SystemIconSize, IconReader.FolderType.Open, directory.FullName),
                    Name = directory.Name,
                    CreationTime = directory.CreationTime,
                };
            }

            // Only shortcuts whose type is Folder are listed, so shortcuts to files are skipped.
            var shortcuts = ShortcutHelper.GetShortcuts(storage).Where(x => x.Type == FileSystemType.Folder);
            foreach (var shortcut in shortcuts)
            {
                var pathIcon = IconReader.GetFileIcon(shortcut.FullName, IconReader.IconSize.SystemIconSize, true);

                // The shortcut is shown under its file name without extension, so "Lane1.lnk"
                // appears as "Lane1". It is sorted by its target's creation time, and TargetPath
                // lets navigation and selection follow the link.
                yield return new PictureFolder
                {
                    Icon = pathIcon,
                    Name = Path.GetFileNameWithoutExtension(shortcut.FullName),
                    CreationTime = new DirectoryInfo(shortcut.TargetPath).CreationTime,
                    TargetPath = shortcut.TargetPath,
                };
            }
        }
    }
}
