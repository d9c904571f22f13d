/*
 * Drives the inspection screen through CheckStatus. Choosing an image folder splits its files into
 * photos and templates and proposes a result folder. Line colours, templates and the result folder
 * then move the state between SettingLineOption and ReadyToRun. Running sends each photo through
 * template matching, Hough lining, colour check and exfoliation via CheckService, saves result
 * images, registers items and writes Result.csv. Optional AIModule steps run before the loop (road
 * masks) and after it (evaluation ranks). The CheckStatus setter recomputes every command's
 * availability, and the Batch flags are lowered in finally blocks so batch waits end even on
 * errors.
 */
using Teldalia.TrafficLane.AI;
using Teldalia.TrafficLane.Checker.Detection;
using Teldalia.TrafficLane.Checker.Extension;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using Teldalia.TrafficLane.Client.Main.Model;
using Teldalia.TrafficLane.Client.Main.Model.Enum;
using Teldalia.TrafficLane.Client.Platform.CanvasEditor;
using Teldalia.TrafficLane.Client.Platform.Check;
using Teldalia.TrafficLane.Client.Platform.Command;
using Teldalia.TrafficLane.Client.Platform.Control.ProgressBar;
using Teldalia.TrafficLane.Client.Platform.Dialog.Model;
using Teldalia.TrafficLane.Client.Platform.Dialog.ViewModel;
using Teldalia.TrafficLane.Client.Platform.Helper;
using Microsoft.WindowsAPICodePack.Dialogs;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace Teldalia.TrafficLane.Client.Main.ViewModel
{
    /// <summary>
    /// 診断画面の ViewModel です。
    /// </summary>
    public class MainViewModel : Platform.ViewModel.ViewModel
    {
        /// <summary>
        /// 結果フォルダ名に付ける接尾辞（バッチ処理はこの名前の結果フォルダを見ます）
        /// </summary>
        private const string ResultSuffix = " 診断結果";

        /// <summary>
        /// 結果フォルダに書き出すログのファイル名
        /// </summary>
        private const string ResultFileName = "Result.csv";

        /// <summary>
        /// 生成したテンプレート画像を置くフォルダ
        /// </summary>
        private static readonly string GeneratedTemplateFolder = Path.Combine(Path.GetTempPath(), "TrafficLaneTemplate");

        private CheckStatus checkStatus;
        private string sourceFolder;
        private string resultFolder;
        private ObservableCollection<TrafficLaneImage> searchImages = new ObservableCollection<TrafficLaneImage>();
        private ObservableCollection<TemplateImage> templateImages = new ObservableCollection<TemplateImage>();
        /// <summary>
        /// A value of -1 means no photo is selected. Loading a folder resets the field to -1 so
        /// that setting 0 always counts as a change.
        /// </summary>
        private int selectedIndex = -1;
        private TemplateImage selectedTemplateImage;
        private ImageSource displayImage;
        private string fileName;
        private string rectangleText;
        private string rateText;
        private string maxValueText;
        private LineColor leftLineColor;
        private LineColor rightLineColor;
        private bool isRunsAll;
        private bool isAIRoadArea;
        private bool isAIEvaluation;

        /// <summary>
        /// 画像フォルダにあったテンプレート画像（無ければ空で、線の色から生成します）
        /// </summary>
        private IList<TemplateImage> folderTemplateImages = new List<TemplateImage>();

        /// <summary>
        /// 表示中の画像
        /// </summary>
        private TrafficLaneImage shownImage;

        /// <summary>
        /// 今の結果フォルダで実行した、または Result.csv から読み戻した診断結果の ID
        /// </summary>
        private int? currentCheckResultId;

        /// <summary>
        /// Every command's ChangeStatusOverride calls ChangeCommandStatus, so all five are
        /// re-evaluated together.
        /// </summary>
        public MainViewModel()
        {
            this.Progress = new ProgressHandler(true);
            this.SelectSourceFolderCommand = new ActionCommand
            {
                ChangeStatusOverride = _ => ChangeCommandStatus(),
                ExecuteAsyncOverride = _ => SelectSourceFolderWithDialogAsync(),
            };
            this.SelectResultFolderCommand = new ActionCommand
            {
                ChangeStatusOverride = _ => ChangeCommandStatus(),
                ExecuteOverride = _ => SelectResultFolder(),
            };
            this.RunCommand = new ActionCommand
            {
                ChangeStatusOverride = _ => ChangeCommandStatus(),
                ExecuteAsyncOverride = _ => DoRunAsync(),
            };
            this.ShowCheckResultCommand = new ActionCommand
            {
                ChangeStatusOverride = _ => ChangeCommandStatus(),
                ExecuteAsyncOverride = _ => ShowCheckResultAsync(),
            };
            this.SettingCommand = new ActionCommand
            {
                ChangeStatusOverride = _ => ChangeCommandStatus(),
                ExecuteOverride = p => ChangeSetting(p),
            };

            // SelectingFolder is already the field's default value, but the setter runs its side
            // effects unconditionally, so this assignment sets the initial command availability.
            this.CheckStatus = CheckStatus.SelectingFolder;
        }

        #region Properties

        /// <summary>
        /// キャンバスエディタ
        /// </summary>
        [Import]
        public ICanvasEditor CanvasEditor { get; set; }

        /// <summary>
        /// CheckService
        /// </summary>
        [Import]
        ICheckService CheckService { get; set; }

        /// <summary>
        /// プログレスバーのハンドル
        /// </summary>
        public ProgressHandler Progress { get; }

        /// <summary>
        /// 診断の進み具合。設定コマンドの実行可否にも渡します。
        /// </summary>
        public CheckStatus CheckStatus
        {
            get => this.checkStatus;
            private set
            {
                // The result of SetProperty is ignored. Every assignment, even of the same state,
                // updates SettingCommand, CanEdit and all command states.
                SetProperty(ref this.checkStatus, value);
                ClientCommands.SettingCommand.Status = value;
                OnPropertyChanged(nameof(this.CanEdit));
                ChangeCommandStatus();
            }
        }

        /// <summary>
        /// 条件を変更できるか（読込中・実行中は変更できません）
        /// </summary>
        public bool CanEdit => this.CheckStatus != CheckStatus.LoadingImages && this.CheckStatus != CheckStatus.Running;

        /// <summary>
        /// 画像フォルダ。入力されたフォルダを読み込みます。
        /// </summary>
        public string SourceFolder
        {
            get => this.sourceFolder;
            set
            {
                if (value != this.sourceFolder)
                {
                    // The field is not written here. SetPictureFolderAsync stores the path only
                    // once the folder exists; otherwise a change notification makes the bound
                    // input revert. The task runs fire-and-forget.
                    SelectSourceFolderAsync(value).Forget();
                }
            }
        }

        /// <summary>
        /// 結果フォルダ
        /// </summary>
        public string ResultFolder
        {
            get => this.resultFolder;
            set
            {
                // SetProperty returns true only on a real change. Only then is the cached result
                // ID dropped, so ShowCheckResult switches to that folder's Result.csv.
                if (SetProperty(ref this.resultFolder, value))
                {
                    // 別の結果フォルダの診断結果は、そのフォルダの Result.csv から読み戻します。
                    this.currentCheckResultId = null;
                    UpdateLineOptionStatus();
                    SetCheckShowCheckResultCommandStatus();
                }
            }
        }

        /// <summary>
        /// 診断する画像
        /// </summary>
        public ObservableCollection<TrafficLaneImage> SearchImages
        {
            get => this.searchImages;
            private set
            {
                SetProperty(ref this.searchImages, value);
                // SliderMaximum is computed from the list, so it has to be notified by hand when
                // the list is replaced.
                OnPropertyChanged(nameof(this.SliderMaximum));
            }
        }

        /// <summary>
        /// テンプレート画像
        /// </summary>
        public ObservableCollection<TemplateImage> TemplateImages
        {
            get => this.templateImages;
            private set => SetProperty(ref this.templateImages, value);
        }

        /// <summary>
        /// スライダーの最大値（最後の画像の位置）
        /// </summary>
        public int SliderMaximum => Math.Max(this.SearchImages.Count - 1, 0);

        /// <summary>
        /// 選択中の画像の位置（スライダーと一覧で共有します）
        /// </summary>
        public int SelectedIndex
        {
            get => this.selectedIndex;
            set
            {
                if (SetProperty(ref this.selectedIndex, value))
                {
                    // An index outside the list, such as -1, clears the displayed image instead of
                    // throwing.
                    ShowImage(value >= 0 && value < this.SearchImages.Count ? this.SearchImages[value] : null);
                }
            }
        }

        /// <summary>
        /// 選択中のテンプレート画像
        /// </summary>
        public TemplateImage SelectedTemplateImage
        {
            get => this.selectedTemplateImage;
            set
            {
                // Clearing the template selection leaves the current image on screen.
                if (SetProperty(ref this.selectedTemplateImage, value) && value != null)
                {
                    ShowImage(value);
                }
            }
        }

        /// <summary>
        /// 表示する画像
        /// </summary>
        public ImageSource DisplayImage
        {
            get => this.displayImage;
            private set => SetProperty(ref this.displayImage, value);
        }

        /// <summary>
        /// 表示中の画像のファイル名
        /// </summary>
        public string FileName
        {
            get => this.fileName;
            private set => SetProperty(ref this.fileName, value);
        }

        /// <summary>
        /// 診断中の画像でマッチした矩形
        /// </summary>
        public string RectangleText
        {
            get => this.rectangleText;
            private set => SetProperty(ref this.rectangleText, value);
        }

        /// <summary>
        /// 診断中の画像の剥離率
        /// </summary>
        public string RateText
        {
            get => this.rateText;
            private set => SetProperty(ref this.rateText, value);
        }

        /// <summary>
        /// 診断中の画像のテンプレートマッチングの最大値
        /// </summary>
        public string MaxValueText
        {
            get => this.maxValueText;
            private set => SetProperty(ref this.maxValueText, value);
        }

        /// <summary>
        /// 左の区画線の色
        /// </summary>
        public LineColor LeftLineColor
        {
            get => this.leftLineColor;
            set
            {
                if (SetProperty(ref this.leftLineColor, value))
                {
                    // UpdateTemplateImages regenerates templates only when the folder supplied
                    // none, and it always re-evaluates readiness to run.
                    UpdateTemplateImages();
                }
            }
        }

        /// <summary>
        /// 右の区画線の色
        /// </summary>
        public LineColor RightLineColor
        {
            get => this.rightLineColor;
            set
            {
                if (SetProperty(ref this.rightLineColor, value))
                {
                    UpdateTemplateImages();
                }
            }
        }

        /// <summary>
        /// AI 画像出力をするか（Shift+F1 で表示されるチェックボックス）。診断した区画線ごとの切り出し画像を結果フォルダの learning data に書き出します。
        /// </summary>
        public bool IsRunsAll
        {
            get => this.isRunsAll;
            set => SetProperty(ref this.isRunsAll, value);
        }

        /// <summary>
        /// AI 道路領域抽出を使うか
        /// </summary>
        public bool IsAIRoadArea
        {
            get => this.isAIRoadArea;
            set => SetProperty(ref this.isAIRoadArea, value);
        }

        /// <summary>
        /// AI 評価を使うか
        /// </summary>
        public bool IsAIEvaluation
        {
            get => this.isAIEvaluation;
            set => SetProperty(ref this.isAIEvaluation, value);
        }

        /// <summary>
        /// AI 道路領域抽出の表示状態（モジュールがインストールされているときだけ表示）
        /// </summary>
        public Visibility VisibleAIRoadArea => AIModule.RoadArea.IsInstalled ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// AI 評価の表示状態（モジュールがインストールされているときだけ表示）
        /// </summary>
        public Visibility VisibleAIEvaluation => AIModule.Evaluation.IsInstalled ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// 画像フォルダ選択コマンド
        /// </summary>
        public IActionCommand SelectSourceFolderCommand { get; }

        /// <summary>
        /// 結果フォルダ選択コマンド
        /// </summary>
        public IActionCommand SelectResultFolderCommand { get; }

        /// <summary>
        /// 実行コマンド
        /// </summary>
        public IActionCommand RunCommand { get; }

        /// <summary>
        /// 結果表示コマンド
        /// </summary>
        public IActionCommand ShowCheckResultCommand { get; }

        /// <summary>
        /// 設定コマンド
        /// </summary>
        public IActionCommand SettingCommand { get; }

        #endregion

        #region Public Method

        /// <summary>
        /// 画像フォルダを選択します（入力、ドラッグ＆ドロップ、選択画面から）。
        /// </summary>
        /// <param name="path">フォルダのパス</param>
        public async Task SelectSourceFolderAsync(string path)
        {
            // Directory.Exists is false for null or empty input, so these are rejected here too.
            if (!Directory.Exists(path))
            {
                ShowErrorMessage("フォルダが見つかりません。");
                // 入力欄を元のフォルダに戻します。
                OnPropertyChanged(nameof(this.SourceFolder));
                return;
            }

            await SetPictureFolderAsync(path);
        }

        /// <summary>
        /// 画像フォルダを読み込みます。写真を診断する画像とテンプレート画像に分け、結果フォルダを決めます。
        /// 終わったら（バッチ処理の待ちを解くため）Batch.IsLoadingUnit を下ろします。
        /// </summary>
        /// <param name="path">フォルダのパス</param>
        public async Task SetPictureFolderAsync(string path)
        {
            try
            {
                // The backing field is set directly, with an explicit property name. Going through
                // the setter would call back into folder loading.
                SetProperty(ref this.sourceFolder, path, nameof(this.SourceFolder));
                this.CheckStatus = CheckStatus.LoadingImages;
                this.currentCheckResultId = null;

                await RunBusyActionAsync(async () =>
                {
                    // Extensions are lowercased before they are compared with SupportedExtensions.
                    // Ordinal path order becomes the processing order, and enumeration runs off
                    // the UI thread.
                    var files = await Task.Run(() => Directory.GetFiles(path)
                        .Where(x => CheckService.SupportedExtensions.Contains(Path.GetExtension(x).ToLower()))
                        .OrderBy(x => x)
                        .ToList());

                    // TemplateImage.IsTemplate sends each file to exactly one of the two lists.
                    this.folderTemplateImages = files.Where(TemplateImage.IsTemplate).Select(x => new TemplateImage(x, null)).ToList();
                    SearchImages = new ObservableCollection<TrafficLaneImage>(files.Where(x => !TemplateImage.IsTemplate(x)).Select(x => new TrafficLaneImage(x)));
                });

                // This also triggers when the folder holds only templates or only unsupported
                // files.
                if (!SearchImages.Any())
                {
                    this.CheckStatus = CheckStatus.SelectingFolder;
                    ShowErrorMessage("選択したフォルダに画像がありません。");
                    return;
                }

                this.CheckStatus = CheckStatus.SettingLineOption;
                // Clearing the field first makes the setter see a change even when the new default
                // equals the old folder, so readiness and the result-command state are always
                // re-evaluated.
                this.resultFolder = null;
                ResultFolder = GetDefaultResultFolder(path);
                // This runs after ResultFolder, so the final state comes from the
                // UpdateLineOptionStatus call at the end of UpdateTemplateImages, once the new
                // templates are in place.
                UpdateTemplateImages();

                // 一覧を差し替えると選択が外れるので、先頭の画像を改めて表示します。
                this.selectedIndex = -1;
                SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.WriteErrorLog(ex);
                this.CheckStatus = CheckStatus.SelectingFolder;
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                // This runs on the early return for an empty folder and on errors too, so a
                // waiting batch is never left blocked.
                Batch.Batch.IsLoadingUnit = false;
            }
        }

        /// <summary>
        /// 診断を実行します。画像ごとに左右の区画線を探して剥離率を求め、結果画像を結果フォルダに保存し、
        /// 診断結果を登録して Result.csv を書き出します。
        /// 実行中は画面を閉じられません。終わったら（バッチ処理の待ちを解くため）Batch.IsRunningUnit を下ろします。
        /// </summary>
        public async Task DoRunAsync()
        {
            // キャンセルされたか失敗したときは元の状態に戻します。
            var status = this.CheckStatus;
            // The static flag stays raised for the whole run and is always lowered in finally.
            CheckResultItemsViewModel.IsChecking = true;
            try
            {
                // With no photos or no result folder, nothing runs, and the previous state is
                // restored unchanged.
                if (SearchImages.Any() && !string.IsNullOrEmpty(ResultFolder))
                {
                    this.CheckStatus = CheckStatus.Running;
                    // The state becomes Finished only when the check ran to the end. A cancel, an
                    // AI failure or an exception restores the state saved before the run.
                    if (await RunCheckAsync())
                    {
                        status = CheckStatus.Finished;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.WriteErrorLog(ex);
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                CheckResultItemsViewModel.IsChecking = false;
                Progress.Reset();
                // The state is restored after Progress.Reset, so the commands are re-enabled
                // against a cleared progress bar.
                this.CheckStatus = status;
                Batch.Batch.IsRunningUnit = false;
            }
        }

        /// <summary>
        /// 結果表示コマンドの実行可否を更新します。今の結果フォルダに診断結果があるときだけ実行できます。
        /// </summary>
        public void SetCheckShowCheckResultCommandStatus()
        {
            // IsBusy true disables the command. Right after a run, the stored ID enables it
            // whatever the disk holds. After switching result folders, it is enabled only if that
            // folder has Result.csv.
            this.ShowCheckResultCommand.IsBusy = this.CheckStatus == CheckStatus.Running
                || (this.currentCheckResultId == null && (string.IsNullOrEmpty(ResultFolder) || !File.Exists(Path.Combine(ResultFolder, ResultFileName))));
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 選択画面から画像フォルダを選択します。
        /// </summary>
        async Task SelectSourceFolderWithDialogAsync()
        {
            var response = this.DialogService.NavigateTo(new ViewModelDialogRequest
            {
                ViewModelType = typeof(PictureFoldersViewModel),
                IsModal = true,
                Title = "画像フォルダの選択",
            });

            // Any result that is not a string, such as a closed dialog, leaves the folder
            // unchanged.
            if (response.Result is string path)
            {
                await SelectSourceFolderAsync(path);
            }
        }

        /// <summary>
        /// フォルダ選択ダイアログで結果フォルダを選択します。
        /// </summary>
        void SelectResultFolder()
        {
            var response = this.DialogService.NavigateTo(new FolderPickerDialogRequest { Title = "結果フォルダを選択してください", InitialFolder = ResultFolder });
            // Only an Ok result changes ResultFolder, which then clears the cached result ID.
            if (response.Result == CommonFileDialogResult.Ok)
            {
                ResultFolder = response.FileName;
            }
        }

        /// <summary>
        /// 設定画面を開き、閉じた後に診断基準を読み直します。
        /// </summary>
        void ChangeSetting(object parameter)
        {
            // The Visible properties recheck the module files on every read, so raising their
            // notifications makes changed AI paths take effect at once.
            ClientCommands.SettingCommand.Execute(parameter);
            CheckService.ResetCriteria();
            OnPropertyChanged(nameof(this.VisibleAIRoadArea));
            OnPropertyChanged(nameof(this.VisibleAIEvaluation));
        }

        /// <summary>
        /// 診断結果一覧を開きます。今の結果フォルダで実行した診断結果か、無ければその Result.csv から読み戻した診断結果です。
        /// </summary>
        async Task ShowCheckResultAsync()
        {
            var logFilePath = Path.Combine(ResultFolder, ResultFileName);
            if (this.currentCheckResultId == null)
            {
                // 読み戻した評価の BitmapMetadata は一覧 (UI スレッド) が読むので、このスレッドで作ります。
                var response = ServiceContext.Post(new CheckResultItemFromLogRequest { LogFilePath = logFilePath });
                // The ID is cached, so later openings for the same folder reuse it instead of
                // reading the log again.
                this.currentCheckResultId = response.CheckResultId;
            }

            // 一覧で修正した結果は、この Result.csv に書き戻されます。
            ResultLogManager.LogFilePath = logFilePath;

            // AI 評価のある診断結果のときだけ、一覧に AI 評価 (DL) を表示します。
            var items = await ServiceContext.GetAsync(new CheckResultItemsRequest { CheckResultId = this.currentCheckResultId.Value });
            // This static flag is true as soon as any one item carries Rank_AI_Sub.
            CheckResultItemsViewModel._IsAICulc = items.Any(x => x.Rank_AI_Sub != null);
            this.DialogService.NavigateTo(new ViewModelDialogRequest
            {
                ViewModelType = typeof(CheckResultItemsViewModel),
                Data = this.currentCheckResultId.Value,
                IsModal = true,
                Title = "診断結果",
            });
        }

        /// <summary>
        /// 診断の本体です。
        /// </summary>
        /// <returns>最後まで実行したか（キャンセルされたときは False）</returns>
        async Task<bool> RunCheckAsync()
        {
            // The static colour-check mode is switched to ForAuto before the criteria are re-read
            // for this run.
            LineColorCheckManager.LineColorCheckMode = LineColorCheckModes.ForAuto;
            CheckService.ResetCriteria();

            var startDateTime = DateTime.Now;
            // Folder, photos, templates and colours are copied before the first await, so the loop
            // works on fixed values.
            var resultFolder = ResultFolder;
            var images = SearchImages.ToList();
            var templates = TemplateImages.ToList();
            var lineOptions = GetLineOptions();
            var items = new List<CheckResultItemCreateRequest>();
            var roadGammas = new List<(TemplateImage Template, double Average)>();

            // AI 道路領域: 道路のマスク画像でテンプレートマッチングの範囲を絞ります。
            var roadAreas = IsAIRoadArea ? await RunAIRoadAreaAsync(images) : null;
            // A failed or cancelled road-area step stops the run before any photo is processed,
            // and DoRunAsync then restores the earlier state.
            if (IsAIRoadArea && roadAreas == null)
            {
                return false;
            }

            // The maximum is the photo count. The value advances by one after each photo.
            Progress.Set(images.Count);
            for (var i = 0; i < images.Count; i++)
            {
                // Cancellation is checked once per photo. A cancelled run registers nothing and
                // writes no Result.csv.
                if (Batch.Batch.IsCancelRun)
                {
                    return false;
                }

                var searchImage = images[i];
                // For example, the third of 10 photos reports 0.2 and "3/10" followed by its file
                // name.
                Batch.Batch.ViewUnitStatus((double)i / images.Count, $"{i + 1}/{images.Count} {searchImage.FileName}");
                // Selecting the photo shows it on the canvas and unloads the previously shown one.
                SelectedIndex = i;

                // The mask is disposed at the end of each photo. It is null without the AI road
                // area, and matching then uses the whole photo.
                using var maskImage = GetRoadAreaMask(roadAreas, searchImage);
                TrafficLaneImage resultImage = null;
                var resultImageFilePath = string.Empty;
                foreach (var lineOption in lineOptions)
                {
                    var position = lineOption.Position;
                    var lineColor = lineOption.Color;
                    // A template named for both position and colour wins. For Left, a name
                    // starting "Left.<colour>." is tried first, then any name starting "Left".
                    var templateImage = templates.FirstOrDefault(x => x.FileName.StartsWith($"{position}.{lineColor}."))
                        ?? templates.FirstOrDefault(x => x.FileName.StartsWith(position.ToString()));
                    if (templateImage == null)
                    {
                        continue;
                    }

                    // テンプレートマッチング
                    using var templateMatchingResponse = await CheckService.RunTemplateMatchingAsync(searchImage, maskImage, templateImage, position);
                    // A side whose line was not found adds no item, and it does not create or mark
                    // the result image.
                    if (templateMatchingResponse?.MatchedCriterion == null)
                    {
                        continue;
                    }

                    var matchedRectangle = templateMatchingResponse.MatchedRectangle;
                    ShowCheckingValues(matchedRectangle, null, templateMatchingResponse.MaxValue);

                    // 境界線を引くため（同じ画像の 2 本目は 1 本目の結果画像に描きます）
                    if (resultImage == null)
                    {
                        // The first line found on a photo creates the result image. A second line
                        // is drawn onto that same image.
                        resultImage = CheckService.CreateResultImage(searchImage, matchedRectangle);
                    }
                    else
                    {
                        CheckService.DrawMatchedRectangle(resultImage, matchedRectangle);
                    }

                    // ハフ変換・カラーチェック・剥離率（CheckResultItemsViewModel の修正処理と同じ手順です）
                    var houghLiningResponse = await CheckService.RunHoughLiningAsync(
                        searchImage, matchedRectangle, position, lineColor, templateImage.BaseLines, templateImage.MatchedRectangle, true);

                    // 明るさの補正はしません（この診断で測る道路の明るさが、修正処理で補正する基準になります）。
                    var lineColorCheckResponse = await CheckService.RunLineColorCheckAsync(
                        houghLiningResponse?.MatchedImage, houghLiningResponse?.Points, searchImage,
                        matchedRectangle, lineColor, houghLiningResponse?.Lines);
                    // A road brightness sample is taken only when the colour check returned a
                    // response. It may be NaN.
                    if (lineColorCheckResponse != null)
                    {
                        roadGammas.Add((templateImage, await GetRoadGammaAsync(searchImage, matchedRectangle, lineColorCheckResponse.ContourPoints)));
                    }

                    CalculateExfoliationResponse calculateExfoliationResponse = null;
                    // A null Rate makes this lifted comparison false, so exfoliation is skipped
                    // and the item keeps a null Rate.
                    if (lineColorCheckResponse?.Rate > Properties.Settings.Default.ColorThreshold)
                    {
                        calculateExfoliationResponse = await CheckService.RunCalculateExfoliationAsync(
                            houghLiningResponse?.MatchedImage, houghLiningResponse?.MatchedBitmap, houghLiningResponse?.AntiNoiseBitmap,
                            houghLiningResponse?.Points, searchImage, resultImage, matchedRectangle,
                            houghLiningResponse?.Lines, lineColor);
                    }

                    // Without an exfoliation result, DefaultCriterion supplies the metadata
                    // written into the EXIF.
                    var criterion = calculateExfoliationResponse?.MatchedCriterion ?? CheckService.DefaultCriterion;
                    ShowCheckingValues(matchedRectangle, calculateExfoliationResponse?.Rate, templateMatchingResponse.MaxValue);

                    // データ書き出し・保存（2 本目は 1 本目を保存したファイルの EXIF に書き足します）
                    var exifResponse = CheckService.UpdateExif(searchImage, resultImage, criterion.Metadata, position, resultImageFilePath);
                    // The saved path is carried to the next line of the same photo and stored in
                    // this item's ResultImage.
                    resultImageFilePath = CheckService.SaveImage(exifResponse.Encoder, resultFolder, resultImage.FileName);
                    // A local copy is needed because the lambda would otherwise capture the outer
                    // variable, which the next line on this photo reassigns.
                    var savedFilePath = resultImageFilePath;
                    // The in-memory result is released, with a loader that re-reads it from the
                    // file just saved.
                    resultImage.Unload(() => new Mat(savedFilePath));
                    exifResponse.Memory?.Dispose();

                    items.Add(new CheckResultItemCreateRequest
                    {
                        SearchImage = searchImage,
                        ResultImage = new TrafficLaneImage(resultImageFilePath),
                        MatchedRectangle = matchedRectangle,
                        Rate = calculateExfoliationResponse?.Rate,
                        MinValue = templateMatchingResponse.MinValue,
                        MaxValue = templateMatchingResponse.MaxValue,
                        TemplateMatchingCriterion = templateMatchingResponse.MatchedCriterion,
                        CalculateExfoliationCriterion = criterion,
                        Position = position,
                        Color = lineColor,
                    });

                    houghLiningResponse?.MatchedImage?.Dispose();
                }

                // Both images are unloaded once all lines of a photo are done, to keep memory
                // bounded across the whole folder.
                resultImage?.UnloadBitmapFrame();
                resultImage?.Unload();
                searchImage.UnloadBitmapFrame();
                searchImage.Unload();

                // A second collection after waiting for finalizers also frees objects that were
                // only released by finalizers, before the next photo loads.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                Progress.Value = i + 1;
            }

            // テンプレートごとの道路の明るさの平均（修正処理のカラーチェックはこの明るさにそろえます）
            foreach (var roadGamma in roadGammas.Where(x => !double.IsNaN(x.Average)).GroupBy(x => x.Template))
            {
                // Averages are taken per template, and NaN samples are excluded. For example,
                // samples 100, 120 and NaN give 110. A template with no valid sample keeps its
                // previous value.
                roadGamma.Key.RoadGammaAverage = roadGamma.Average(x => x.Average);
            }

            // AI 画像出力: 区画線ごとの切り出し画像を結果フォルダの learning data に残します。
            if (IsRunsAll)
            {
                // SaveAIImages is a lazy iterator, so ToList is what actually writes the crops.
                SaveAIImages(items, Path.Combine(resultFolder, "learning data")).ToList();
            }

            // AI 評価: 切り出し画像を評価させ、その評価を各区画線の AI 評価とします。
            if (IsAIEvaluation && !await RunAIEvaluationAsync(items))
            {
                // A failed or cancelled evaluation aborts before registration, so no partial
                // result is stored.
                return false;
            }

            // 診断結果を登録
            var created = await ServiceContext.PostAsync(new CheckResultCreateRequest
            {
                StartDateTime = startDateTime,
                TemplateImages = templates,
                SourceFolder = SourceFolder,
            });
            // Every item is linked to the new result's ID before it is posted, one at a time and
            // in processing order.
            foreach (var item in items)
            {
                item.CheckResultId = created.Id;
                await ServiceContext.PostAsync(item);
            }

            // Result.csv を書き出し（評価の BitmapMetadata は UI スレッドのものなので、このスレッドで読みます）
            var lines = ServiceContext.Get(new CheckResultItemLogStringsRequest { CheckResultId = created.Id });
            // The static log path also directs later edits from the result list to this file.
            ResultLogManager.LogFilePath = Path.Combine(resultFolder, ResultFileName);
            ResultLogManager.DoOutResultBackupData(lines);

            // Caching the ID enables ShowCheckResult without re-reading Result.csv.
            this.currentCheckResultId = created.Id;
            Batch.Batch.ViewUnitStatus(1.0, "終了");
            return true;
        }

        /// <summary>
        /// マッチした区画線のまわりの道路の明るさを測ります。
        /// </summary>
        /// <returns>明るさの平均。区画線の外周が取れず測れないときは NaN</returns>
        async Task<double> GetRoadGammaAsync(TrafficLaneImage searchImage, OpenCvSharp.Rect matchedRectangle, IReadOnlyCollection<CompatiblePoint> contourPoints)
        {
            // Errors are logged and turned into NaN, so one failed measurement does not stop the
            // run; the averaging step drops NaN samples.
            try
            {
                var roadGamma = await ServiceContext.GetAsync(new RoadGammaRequest { OriginalImage = searchImage, MatchedRectangle = matchedRectangle, ContourPoints = contourPoints });
                return roadGamma.Average;
            }
            catch (Exception ex)
            {
                ExceptionHelper.WriteErrorLog(ex);
                return double.NaN;
            }
        }

        /// <summary>
        /// AI 道路領域抽出を実行します。
        /// </summary>
        /// <returns>画像のパスごとの道路領域のマスク画像のパス。キャンセルされたか失敗したときは null</returns>
        async Task<Dictionary<string, ResultJson>> RunAIRoadAreaAsync(IEnumerable<TrafficLaneImage> images)
        {
            // Keys are file names, but each RequestJson carries the full path. GetRoadAreaMask
            // looks results up by that path. Files from one folder have distinct names, so
            // ToDictionary does not collide.
            var request = images.ToDictionary(x => x.FileName, x => new List<RequestJson> { new RequestJson { FileName = x.FilePath } });

            // テンプレートマッチングはマスクした画像を画像フォルダの AI\env に書き出します。
            Directory.CreateDirectory(Path.Combine(SourceFolder, "AI", "env"));
            // A null result, meaning cancellation or failure, is passed through to the caller,
            // which then aborts the run.
            return await AIModule.RoadArea.RunAsync("AI 道路領域抽出", request);
        }

        /// <summary>
        /// 画像の道路領域のマスク画像を読み込みます（AI 道路領域抽出を使わないときは null）。
        /// </summary>
        Mat GetRoadAreaMask(Dictionary<string, ResultJson> roadAreas, TrafficLaneImage searchImage)
        {
            // A photo the module returned no entry for gets no mask and is matched over the whole
            // image.
            if (roadAreas == null || !roadAreas.TryGetValue(searchImage.FilePath, out var roadArea))
            {
                return null;
            }

            // The result value is a path to the mask image, read as single-channel.
            var maskImage = new Mat(roadArea.result, ImreadModes.Grayscale);
            var size = searchImage.Source.Size();
            if (maskImage.Size() != size)
            {
                // Nearest-neighbour resizing only copies existing pixels, so no new grey levels
                // appear at mask edges.
                Cv2.Resize(maskImage, maskImage, size, 0, 0, InterpolationFlags.Nearest);
            }

            return maskImage;
        }

        /// <summary>
        /// AI 評価を実行し、各区画線の AI 評価 (0～3) を設定します。
        /// </summary>
        /// <returns>実行できたか（キャンセルされたか失敗したときは False）</returns>
        async Task<bool> RunAIEvaluationAsync(IList<CheckResultItemCreateRequest> items)
        {
            var module = AIModule.Evaluation;
            // ToList writes every crop before the request is built, into the module's own work
            // folder.
            var crops = SaveAIImages(items, Path.Combine(module.WorkFolder, "images")).ToList();
            // Crops are grouped per photo file name. Each entry lists the crop paths for that
            // photo's lines, at most one per side.
            var request = crops.GroupBy(x => x.Item.SearchImage.FileName)
                .ToDictionary(x => x.Key, x => x.Select(y => new RequestJson { FileName = y.FilePath }).ToList());

            var results = await module.RunAsync("AI 評価", request);
            if (results == null)
            {
                return false;
            }

            foreach (var (item, filePath) in crops)
            {
                // Results are matched by crop path. A missing entry or a result that is not an
                // integer leaves Rank_AI_Sub null; a result of "2" gives 2.
                item.Rank_AI_Sub = results.TryGetValue(filePath, out var result) && int.TryParse(result.result, out var rank) ? rank : (int?)null;
            }

            return true;
        }

        /// <summary>
        /// 区画線ごとに、その中心を中心とする 128 ピクセル四方の画像を切り出して保存します。
        /// </summary>
        /// <returns>区画線と保存したファイルのパス</returns>
        IEnumerable<(CheckResultItemCreateRequest Item, string FilePath)> SaveAIImages(IEnumerable<CheckResultItemCreateRequest> items, string folder)
        {
            const int clipSize = 128;
            foreach (var item in items)
            {
                var source = item.SearchImage.Source;
                var rectangle = item.MatchedRectangle.Value;
                var itemAI = new CheckResultItemAI(new PhotoInfoAI { PhotoWidth = source.Width, PhotoHeight = source.Height, 画像ファイル名 = item.SearchImage.FileName })
                {
                    X座標 = rectangle.X,
                    Y座標 = rectangle.Y,
                    幅 = rectangle.Width,
                    高さ = rectangle.Height,
                };
                // The X and Y used below are those SetXYForAI derives, not the raw rectangle
                // position.
                itemAI.SetXYForAI();

                // The crop is centred with integer division. For example, X 500 and 幅 100 give a
                // left edge of 500+50-64=486. Intersecting with the photo bounds can shrink crops
                // at the edges below 128.
                var clip = new OpenCvSharp.Rect(itemAI.X.Value + itemAI.幅 / 2 - clipSize / 2, itemAI.Y.Value + itemAI.高さ / 2 - clipSize / 2, clipSize, clipSize)
                    .Intersect(new OpenCvSharp.Rect(0, 0, itemAI.PhotoWidth, itemAI.PhotoHeight));
                string filePath;
                // The Mat is a region of the source image. Only this header is disposed after
                // saving.
                using (var clipImage = new Mat(source, clip))
                {
                    filePath = CheckService.SaveImage(clipImage, folder, $"{Path.GetFileNameWithoutExtension(item.SearchImage.FileName)}_{item.Position}.jpg");
                }

                // The photo is unloaded after each crop. The next item for the same photo reloads
                // it through Source.
                item.SearchImage.Unload();
                // Nothing is saved until the caller enumerates this iterator.
                yield return (item, filePath);
            }
        }

        /// <summary>
        /// 選択中の線の色から、探す区画線を取得します（色が「なし」の側は探しません）。
        /// </summary>
        IList<LineOption> GetLineOptions()
        {
            // Left always comes before Right. For example, Left None with Right set searches only
            // the right line.
            return new[]
            {
                new LineOption { Position = LinePosition.Left, Color = LeftLineColor },
                new LineOption { Position = LinePosition.Right, Color = RightLineColor },
            }.Where(x => x.Color != LineColor.None).ToList();
        }

        /// <summary>
        /// テンプレート画像を更新します。画像フォルダに無ければ、選択中の線の色で生成します。
        /// </summary>
        void UpdateTemplateImages()
        {
            // Without photos, neither templates nor state change.
            if (!SearchImages.Any())
            {
                return;
            }

            try
            {
                var templates = this.folderTemplateImages;
                var lineOptions = GetLineOptions();
                // Folder templates are used whatever the colours. Templates are generated only
                // when the folder had none and at least one side has a colour.
                if (!templates.Any() && lineOptions.Any())
                {
                    var response = ServiceContext.Get(new GenerateTemplateImageRequest { Options = lineOptions });
                    templates = response.Informations.Select(x =>
                    {
                        // Each generated image is written to the temp folder and then disposed;
                        // ToList runs this immediately.
                        var filePath = CheckService.SaveImage(x.Image, GeneratedTemplateFolder, x.FileName);
                        x.Image.Dispose();
                        return new TemplateImage(filePath, x.BaseLines);
                    }).ToList();
                }

                TemplateImages = new ObservableCollection<TemplateImage>(templates);
            }
            catch (Exception ex)
            {
                ExceptionHelper.WriteErrorLog(ex);
                // On error, the empty template list makes the following status check fall back to
                // SettingLineOption.
                TemplateImages = new ObservableCollection<TemplateImage>();
            }

            UpdateLineOptionStatus();
        }

        /// <summary>
        /// 線の色・テンプレート画像・結果フォルダがそろったら実行待ちに、そうでなければ条件の設定中にします（条件を変えたときに呼びます）。
        /// </summary>
        void UpdateLineOptionStatus()
        {
            // States such as SelectingFolder, LoadingImages and Running are left alone. Finished
            // can drop back when a condition changes after a run.
            if (this.CheckStatus != CheckStatus.SettingLineOption && this.CheckStatus != CheckStatus.ReadyToRun && this.CheckStatus != CheckStatus.Finished)
            {
                return;
            }

            this.CheckStatus = GetLineOptions().Any() && TemplateImages.Any() && !string.IsNullOrEmpty(ResultFolder)
                ? CheckStatus.ReadyToRun
                : CheckStatus.SettingLineOption;
        }

        /// <summary>
        /// 画像フォルダの既定の結果フォルダを取得します。
        /// バッチ処理では「画像フォルダ\画像フォルダ名 診断結果」、それ以外は設定の ResultFolderPath の中に、
        /// 「画像フォルダ名 診断結果」に設定の ResultFolderDateTimeFormat で今の日時を付けた名前です。
        /// </summary>
        string GetDefaultResultFolder(string path)
        {
            // Trimming the trailing separator makes a path like C:\data\road01\ yield road01
            // rather than an empty name.
            var folderName = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar)) + ResultSuffix;
            if (Batch.Batch.IsBatchProcessing)
            {
                // In batch mode the result folder sits inside the image folder and has no
                // timestamp.
                return Path.Combine(path, folderName);
            }

            var dateTimeFormat = Properties.Settings.Default.ResultFolderDateTimeFormat;
            if (!string.IsNullOrEmpty(dateTimeFormat))
            {
                // The timestamp is appended directly, with no separator.
                folderName += DateTime.Now.ToString(dateTimeFormat);
            }

            // A relative ResultFolderPath is resolved against the current working directory.
            return Path.Combine(Path.GetFullPath(Properties.Settings.Default.ResultFolderPath), folderName);
        }

        /// <summary>
        /// 画像をキャンバスに表示します。
        /// </summary>
        void ShowImage(TrafficLaneImage image)
        {
            var oldImage = this.shownImage;
            this.shownImage = image;
            DisplayImage = image?.WriteableBitmap;
            FileName = image?.FileName;
            // Each shown image starts with no selection and a whole-image zoom.
            CanvasEditor.SetSelected(null);
            CanvasEditor.ZoomMode = ViewerZoomMode.AllView;

            // 前の画像はメモリから降ろします（次の参照でファイルから読み直します）。
            if (oldImage != image)
            {
                // The old image is unloaded only when it differs, so reselecting the same photo
                // keeps it loaded.
                oldImage?.Unload();
            }
        }

        /// <summary>
        /// 診断中の画像の矩形・剥離率・最大値を表示します。
        /// </summary>
        void ShowCheckingValues(OpenCvSharp.Rect matchedRectangle, double? rate, double maxValue)
        {
            CanvasEditor.SetSelected(new System.Windows.Rect(matchedRectangle.X, matchedRectangle.Y, matchedRectangle.Width, matchedRectangle.Height));
            RectangleText = $"{matchedRectangle.X}, {matchedRectangle.Y}, {matchedRectangle.Width}, {matchedRectangle.Height}";
            // For example, a rate of 0.1234 displays as 12.3%. A null rate displays as empty.
            RateText = rate?.ToString("0.0%") ?? string.Empty;
            MaxValueText = maxValue.ToString("0.000");
        }

        /// <summary>
        /// コマンドの実行可否を状態に合わせます。
        /// </summary>
        void ChangeCommandStatus()
        {
            this.SelectSourceFolderCommand.IsBusy = !CanEdit;
            this.SelectResultFolderCommand.IsBusy = !CanEdit;
            // Running is possible from ReadyToRun and again from Finished.
            this.RunCommand.IsBusy = this.CheckStatus != CheckStatus.ReadyToRun && this.CheckStatus != CheckStatus.Finished;
            // The Setting button mirrors the shared command, which received the current state in
            // the CheckStatus setter.
            this.SettingCommand.IsBusy = !ClientCommands.SettingCommand.CanExecute(null);
            SetCheckShowCheckResultCommandStatus();
        }

        /// <summary>
        /// エラーメッセージを表示します（バッチ処理中は画面を止めないように表示しません）。
        /// </summary>
        void ShowErrorMessage(string message)
        {
            // During batch processing, errors are only logged by the callers, so no modal box can
            // block the batch.
            if (!Batch.Batch.IsBatchProcessing)
            {
                this.DialogService.NavigateTo(new MessageBoxRequest { Message = message, IsError = true });
            }
        }

        #endregion
    }
}
