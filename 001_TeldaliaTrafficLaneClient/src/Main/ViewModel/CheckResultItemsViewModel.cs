/*
 * Lists the items of one check result and lets the user browse, edit and re-run each item's image
 * diagnosis. OnInitializedAsync builds the commands first and then sets CheckResult. Setting
 * CheckResult starts LoadEntitiesAsync in the background, and that load ends by selecting an item.
 * Each selection change refreshes the canvas labels, the selection rectangle and the message
 * labels, and it unloads the images of the item shown before. Edits from the property setters and
 * from the canvas go into the item's ModifiedItem and leave its stored values untouched.
 * ModifyAsync then redraws and re-diagnoses every image file that has an edited item, and writes
 * the effective values back. Image memory is kept down by unloading images as soon as they are
 * used and by forcing garbage collections, partly counted through countForGC.
 */
using Teldalia.TrafficLane.Checker.Detection;
using Teldalia.TrafficLane.Checker.Extension;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using Teldalia.TrafficLane.Client.Platform.CanvasEditor;
using Teldalia.TrafficLane.Client.Platform.CanvasEditor.Event;
using Teldalia.TrafficLane.Client.Platform.Check;
using Teldalia.TrafficLane.Client.Platform.Command;
using Teldalia.TrafficLane.Client.Platform.Control.ProgressBar;
using Teldalia.TrafficLane.Client.Platform.Converter.Enum;
using Teldalia.TrafficLane.Client.Platform.Helper;
using Teldalia.TrafficLane.Client.Platform.ViewModel;
using Teldalia.TrafficLane.Client.Properties;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Client.Main.ViewModel
{
    /// <summary>
    /// 診断結果一覧画面の ViewModel です。
    /// </summary>
    public class CheckResultItemsViewModel : EntityCollectionViewModel<CheckResultItem>
    {

        /// <summary>
        /// 処理中か
        /// </summary>
        public static bool IsChecking { get; set; } = false;

        /// <summary>
        /// 選択された画像のキュー
        /// </summary>
        IList<TrafficLaneImage> selectedImageQueue;

        /// <summary>
        /// 画像メモリサイズの最大値
        /// </summary>
        long maxImageSize;

        /// <summary>
        /// 診断結果
        /// </summary>
        CheckResult checkResult;

        /// <summary>
        /// 前回選択していた結果画像
        /// </summary>
        TrafficLaneImage oldResultImage;

        /// <summary>
        /// 前回選択していた検索画像
        /// </summary>
        TrafficLaneImage oldSearchImage;

        /// <summary>
        /// GC 実行用のカウンタ
        /// </summary>
        int countForGC;

        /// <summary>
        /// 診断結果
        /// </summary>
        public CheckResult CheckResult
        {
            // Returns the result whose items are listed; null until OnInitializedAsync finds one.
            get { return this.checkResult; }
            set
            {
                // Goes through SetCheckResultProperty, so assigning a different result also starts
                // reloading the item list in the background.
                this.SetCheckResultProperty(ref this.checkResult, value);
            }
        }

        /// <summary>
        /// 区画線位置
        /// </summary>
        public LinePosition? LinePosition
        {
            get
            {
                return (SelectedEntity?.ModifiedItem?.Position) ?? SelectedEntity?.Position; // 修正内容があったらそれを返す
            }
            set
            {
                // Compares only against the edited position. With no ModifiedItem the left side is
                // null, so choosing the stored position again still creates a ModifiedItem.
                if (SelectedEntity == null || SelectedEntity.ModifiedItem?.Position == value)
                    return;

                // A new ModifiedItem carries only the edited field. The getters fall back field by
                // field with ??, so unedited values still come from the stored item.
                if (SelectedEntity.ModifiedItem == null) SelectedEntity.ModifiedItem = new CheckResultItem() { Position = value };
                else SelectedEntity.ModifiedItem.Position = value;

                // The time stamp is copied into the update request when ModifyAsync writes the
                // item back.
                SelectedEntity.ModifiedItem.ModifiedDateTime = DateTime.Now;
                // Reuses the full selection refresh so the canvas labels and command states show
                // the edit at once.
                OnSelectedEntityChanged();
            }
        }

        /// <summary>
        /// 区画線の色
        /// </summary>
        public LineColor? LineColor
        {
            get
            {
                return (SelectedEntity?.ModifiedItem?.Color) ?? SelectedEntity?.Color;
            }
            set
            {
                // Same rule as the position setter: the check is against the edited colour only,
                // and a null selection ignores the value.
                if (SelectedEntity == null || SelectedEntity.ModifiedItem?.Color == value)
                    return;

                if (SelectedEntity.ModifiedItem == null) SelectedEntity.ModifiedItem = new CheckResultItem() { Color = value };
                else SelectedEntity.ModifiedItem.Color = value;

                SelectedEntity.ModifiedItem.ModifiedDateTime = DateTime.Now;
                OnSelectedEntityChanged();
            }
        }

        /// <summary>
        /// 診断結果
        /// </summary>
        public CalculateExfoliationResult CalculateExfoliationResult
        {
            get
            {
                // Reads LatestCriterion, while the setter below compares against the edited
                // criterion or else the stored one.
                return CheckService.GetCalculateExfoliationResult(SelectedEntity?.LatestCriterion);
            }
            set
            {
                // Unlike the other two setters, this one compares against the effective criterion,
                // so picking the result that is already shown makes no edit.
                if (SelectedEntity == null || CheckService.GetCalculateExfoliationResult(SelectedEntity.ModifiedItem?.CalculateExfoliationCriterion ?? SelectedEntity.CalculateExfoliationCriterion) == value)
                    return;

                // Maps the chosen result back to a criterion. When the service maps none,
                // DefaultCriterion is stored instead, so the edited criterion is never null here.
                var criterion = CheckService.GetCalculateExfoliationCriterion(value) ?? CheckService.DefaultCriterion;

                if (SelectedEntity.ModifiedItem == null) SelectedEntity.ModifiedItem = new CheckResultItem() { CalculateExfoliationCriterion = criterion };
                else SelectedEntity.ModifiedItem.CalculateExfoliationCriterion = criterion;
                SelectedEntity.ModifiedItem.ModifiedDateTime = DateTime.Now;

                // Raising the selection change also raises CalculateExfoliationResult, so the
                // result just chosen is read back through the getter.
                OnSelectedEntityChanged();
            }
        }

        /// <summary>
        /// 区画線位置が左かどうか
        /// </summary>
        public bool IsLeft => LinePosition == Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Left;

        /// <summary>
        /// 左詳細表示のボーダー色
        /// </summary>
        [Platform.Attribute.IgnoredDispatcherObject]
        public Brush LeftBorderColor => new SolidColorBrush(Checker.Model.Const.LinePositionColor.ToColor(Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Left));

        /// <summary>
        /// 区画線位置が右かどうか
        /// </summary>
        public bool IsRight => LinePosition == Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Right;

        /// <summary>
        /// 右詳細表示のボーダー色
        /// </summary>
        [Platform.Attribute.IgnoredDispatcherObject]
        public Brush RightBorderColor => new SolidColorBrush(Checker.Model.Const.LinePositionColor.ToColor(Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Right));

        /// <summary>
        /// エンドの通知表示場所の文言
        /// </summary>
        public string ReachEndCalloutContent => "最後の写真に到達しました。" + Environment.NewLine + "修正 / 削除が完了したら「閉じる」ボタンをクリックして終了してください。";

        /// <summary>
        /// エンドの通知表示場所を隠すかを決めるフラグ
        /// </summary>
        public bool HasReachedEnd => !IsBusy && !ReachEndHideCommand.ToggleStatus && !CanMoveNext;

        /// <summary>
        /// AI診断したデータかどうかで対象外とするか
        /// </summary>
        public static bool _IsAICulc { get; set; } = false;

        /// <summary>
        /// 画像メニューのDLボタンの表示非表示
        /// </summary>
        public Visibility VisibleAICulc
        {
            // Hidden, unlike Collapsed, keeps the element's layout space while it is invisible.
            // The flag behind it is static and shared by every instance.
            get
            {
                if (_IsAICulc)
                {
                    return Visibility.Visible;
                }
                else return Visibility.Hidden;
            }
        }

        /// <summary>
        /// プログレスバーのハンドル
        /// </summary>
        public ProgressHandler Progress { get; private set; }

        /// <summary>
        /// 前へ移動用のコマンド
        /// </summary>
        public IActionCommand PreviousCommand { get; private set; }

        /// <summary>
        /// 次へ移動用のコマンド
        /// </summary>
        public IActionCommand NextCommand { get; private set; }

        /// <summary>
        /// 削除用コマンドの設定値
        /// </summary>
        public IActionCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 修正用コマンドの設定値
        /// </summary>
        public IActionCommand ModifyCommand { get; private set; }

        /// <summary>
        /// キャンセル用コマンドの設定値
        /// </summary>
        public IActionCommand CancelCommand { get; private set; }

        /// <summary>
        /// エンドからのお知らせを隠すコマンドの設定値
        /// </summary>
        public ToggleCommand ReachEndHideCommand { get; private set; }

        /// <summary>
        /// 全体表示用コマンドの設定値
        /// </summary>
        public IActionCommand ZoomAllCommand { get; private set; }

        /// <summary>
        /// 縮尺 1 表示用コマンドの設定値
        /// </summary>
        public IActionCommand ZoomMagOneCommand { get; private set; }

        /// <summary>
        /// 幅にあわせる表示用コマンドの設定値
        /// </summary>
        public IActionCommand ZoomWidthFitCommand { get; private set; }

        /// <summary>
        /// 高さにあわせる表示用コマンドの設定値
        /// </summary>
        public IActionCommand ZoomHeightFitCommand { get; private set; }

        /// <summary>
        /// 拡大表示用コマンドの設定値
        /// </summary>
        public IActionCommand ZoomMagnifyingCommand { get; private set; }

        /// <summary>
        /// 縮小表示用コマンドの設定値
        /// </summary>
        public IActionCommand ZoomReducingCommand { get; private set; }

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
        /// 修正コマンドのビジー状態を取得します。
        /// 修正されたアイテムが無い時にビジーとします。
        /// </summary>
        bool ShouldModifyCommandBeBusy => !Entities.Any(x => x.IsModified);

        string messageStringData = "";
        /// <summary>
        /// Text of the first status line. SetMessageLabel rebuilds it on each selection change.
        /// </summary>
        public string MessageStringData
        {
            get => messageStringData;
            set
            {
                SetProperty(ref messageStringData, value);
            }
        }

        string messageEditStatus = "";
        /// <summary>
        /// Folder of the current image and the checked count, also rebuilt by SetMessageLabel.
        /// </summary>
        public string MessageEditStatus
        {
            get => messageEditStatus;
            set
            {
                SetProperty(ref messageEditStatus, value);
            }
        }
        /// <summary>
        /// 破棄します。
        /// </summary>
        public void Dispose()
        {
            // IsBusy stays true for the whole teardown. The finally block clears it even if
            // disposing an image throws.
            try
            {
                IsBusy = true;
                // Disposes both images of every loaded item before the list is cleared, since
                // clearing drops the only references this view model holds.
                foreach (var item in Entities)
                {
                    item.ResultImage.Dispose();
                    item.SearchImage.Dispose();
                }
                this.Entities.Clear();
                // The commands are set to null. ChangeMoveNextCommandStatus and
                // ChangeMovePreviousCommandStatus check for null, but ChangeDeleteCommandStatus
                // and ChangeModifyCommandStatus do not, so the selection handlers must not run
                // after this.
                this.PreviousCommand = null;
                this.NextCommand = null;
                this.ZoomAllCommand = null;
                this.ZoomMagOneCommand = null;
                this.ZoomWidthFitCommand = null;
                this.ZoomHeightFitCommand = null;
                this.ZoomMagnifyingCommand = null;
                this.ZoomReducingCommand = null;
                this.DeleteCommand = null;
                this.ModifyCommand = null;
                this.CancelCommand = null;
                // Collect, wait for finalizers, collect again. Objects freed by finalizers are
                // reclaimed by the second pass. The same triple appears throughout this class.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 初期化の処理です。
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // 初期化
            this.Progress = new ProgressHandler(true);
            // Commands are created before CheckResult is set. Loading ends by selecting an item,
            // and the selection refresh calls ChangeDeleteCommandStatus and
            // ChangeModifyCommandStatus, which dereference their commands without a null check.
            this.PreviousCommand = new ActionCommand
            {
                ChangeStatusOverride = ChangeMovePreviousCommandStatus,
                ExecuteOverride = _ => Move(toNext: false),
            };
            this.NextCommand = new ActionCommand
            {
                ChangeStatusOverride = ChangeMoveNextCommandStatus,
                ExecuteOverride = _ => Move(toNext: true),
            };
            this.ZoomAllCommand = new ActionCommand
            {
                ExecuteOverride = _ => SetZoomMode(ViewerZoomMode.AllView),
            };
            this.ZoomMagOneCommand = new ActionCommand
            {
                ExecuteOverride = _ => SetZoomMode(ViewerZoomMode.MagOne),
            };
            this.ZoomWidthFitCommand = new ActionCommand
            {
                ExecuteOverride = _ => SetZoomMode(ViewerZoomMode.WidthFit),
            };
            this.ZoomHeightFitCommand = new ActionCommand
            {
                ExecuteOverride = _ => SetZoomMode(ViewerZoomMode.HeightFit),
            };
            this.ZoomMagnifyingCommand = new ActionCommand
            {
                ExecuteOverride = _ => ZoomMagOrRed(isMagnify: true),
            };
            this.ZoomReducingCommand = new ActionCommand
            {
                ExecuteOverride = _ => ZoomMagOrRed(isMagnify: false),
            };
            // Delete and modify run through RunBusyActionAsync with a status text, so the view
            // shows a busy state while they work.
            this.DeleteCommand = new ActionCommand
            {
                ChangeStatusOverride = ChangeDeleteCommandStatus,
                ExecuteAsyncOverride = async _ => await base.RunBusyActionAsync(DeleteAsync(), "診断結果を削除中..."),
            };
            this.ModifyCommand = new ActionCommand
            {
                ChangeStatusOverride = ChangeModifyCommandStatus,
                ExecuteAsyncOverride = async _ => await base.RunBusyActionAsync(ModifyAsync(), "診断結果を修正中..."),
            };
            this.CancelCommand = new ActionCommand
            {
                ExecuteOverride = _ => Cancel(),
            };
            // Hiding the end-of-list callout only re-evaluates HasReachedEnd.
            // OnSelectedIndexChanged resets the toggle, so the callout can come back after the
            // next move.
            this.ReachEndHideCommand = new ToggleCommand();
            this.ReachEndHideCommand.Executed += (sender, e) => OnPropertyChanged(nameof(HasReachedEnd));
            // The view is bound before this runs, so its bindings are told about the new commands.
            OnPropertyChanged(string.Empty);

            // 選択された診断結果 ID からデータを取得します。
            if (this.Data is int id)
            {
                // An int in Data selects that result directly. Assigning CheckResult starts the
                // item load without awaiting it.
                this.CheckResult = await ServiceContext.GetAsync(new CheckResultRequest { Id = id });
            }
            else // なければ最も日時が新しいものを表示します
            {
                var items = await ServiceContext.GetAsync(new CheckResultsRequest());
                // When no id is given, the result with the latest StartDateTime is chosen.
                // With no results CheckResult stays null and nothing is loaded.
                this.CheckResult = items.DefaultIfEmpty().Aggregate((x, y) => x.StartDateTime > y.StartDateTime ? x : y);
            }

            // The canvas event and edit mode are set through the dispatcher, on the thread that
            // owns the canvas editor.
            DispatcherObject.Dispatcher.Invoke(() =>
            {
                // イベント登録。
                CanvasEditor.RectEdited += CanvasEditor_RectEdited;

                // 編集モードを指定。
                CanvasEditor.EditMode = ControlEditMode.RectEdit;
            });
        }

        /// <summary>
        /// 選択されたインデックス変更時の処理です。
        /// </summary>
        protected override void OnSelectedIndexChanged()
        {
            // The base handler runs first so that CanMoveNext and CanMovePrevious reflect the new
            // index before the command states are updated.
            base.OnSelectedIndexChanged();
            ChangeMoveNextCommandStatus();
            ChangeMovePreviousCommandStatus();
            // ReachEndHideCommand is null when this runs before OnInitializedAsync has created it.
            if (ReachEndHideCommand != null)
            {
                // Clearing the toggle un-hides the end callout, so it appears again whenever the
                // last item is reached anew.
                ReachEndHideCommand.ToggleStatus = false;
                OnPropertyChanged(nameof(HasReachedEnd));
            }
        }

        /// <summary>
        /// 選択されたエンティティ変更時の処理です。
        /// </summary>
        protected override void OnSelectedEntityChanged()
        {
            try
            {
                // IsBusy is set here and cleared in finally, so HasReachedEnd is false during the
                // refresh.
                IsBusy = true;

                // Viewing an item marks it as checked in the background. The item is taken before
                // the task starts, so a later selection change does not redirect it.
                var viewedEntity = SelectedEntity;
                // Only items still marked unchecked are sent, so an item that is viewed again
                // causes no further request.
                if (viewedEntity?.HasBeenChecked == false)
                {
                    // The update is fire-and-forget. The refresh inside the task runs after the
                    // server call, while the rest of this method carries on without waiting.
                    Task.Run(async () =>
                    {
                        await ServiceContext.PutAsync(new CheckResultItemUpdateRequest(viewedEntity)
                        {
                            HasBeenChecked = true
                        });

                        OnEntityPropertyChanged();
                    }).Forget();
                }

                // Both command states depend on the selection: delete needs a selected item, and
                // modify needs any modified item.
                ChangeDeleteCommandStatus();
                ChangeModifyCommandStatus();
                OnEntityPropertyChanged();
                // The five bound properties are all derived from SelectedEntity, so each is raised
                // explicitly.
                OnPropertyChanged(nameof(this.LinePosition));
                OnPropertyChanged(nameof(this.LineColor));
                OnPropertyChanged(nameof(this.CalculateExfoliationResult));
                OnPropertyChanged(nameof(this.IsLeft));
                OnPropertyChanged(nameof(this.IsRight));

                // The edited rectangle wins over the stored one. With neither present, rect stays
                // null and SetSelected below receives null.
                var matchedRectangle = SelectedEntity?.ModifiedItem?.MatchedRectangle ?? SelectedEntity?.MatchedRectangle;
                System.Windows.Rect? rect = null;
                if (matchedRectangle != null)
                {
                    var r = matchedRectangle.Value;
                    // Converts the OpenCvSharp integer rectangle into a WPF Rect for the canvas,
                    // e.g. (10, 20, 100, 50) keeps the same four numbers as doubles.
                    rect = new System.Windows.Rect(r.X, r.Y, r.Width, r.Height);
                }

                // With no selection and no position, None is used, which takes the default branch
                // of the label switch.
                var position = (SelectedEntity?.ModifiedItem?.Position) ?? (SelectedEntity?.Position) ?? Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.None;

                // ハンドルのボーダー色
                CanvasEditor.HandleBorderColor = Checker.Model.Const.LinePositionColor.ToColor(position);

                // マッチ領域（選択中）のボーダー色
                CanvasEditor.SelectedRectBorderColor = Checker.Model.Const.LinePositionColor.ToColor(position);

                // 位置ラベル
                switch (position)
                {
                    case Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Left:
                        CanvasEditor.LabelAlignment = ControlLabelAlignment.Left;
                        CanvasEditor.LabelText = "左";
                        break;
                    case Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Right:
                        CanvasEditor.LabelAlignment = ControlLabelAlignment.Right;
                        CanvasEditor.LabelText = "右";
                        break;
                    case Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Both:
                        CanvasEditor.LabelAlignment = ControlLabelAlignment.Center;
                        CanvasEditor.LabelText = "両";
                        break;
                    default:
                        CanvasEditor.LabelAlignment = ControlLabelAlignment.Left;
                        CanvasEditor.LabelText = string.Empty;
                        break;
                }

                // 診断結果ラベル
                var calculateExfoliationResult = CalculateExfoliationResult;
                // 128 in the off channels gives pale tints: (128,255,128) for Good, (255,255,128)
                // for Warning, (255,128,128) for NG and (128,128,128) for a failed line detection.
                byte c = 128;
                switch (calculateExfoliationResult)
                {
                    case CalculateExfoliationResult.Good:
                        CanvasEditor.LabelText2 = "〇";
                        CanvasEditor.LabelBackColor2 = System.Windows.Media.Color.FromArgb(255, c, 255, c);
                        break;
                    case CalculateExfoliationResult.Warning:
                        CanvasEditor.LabelText2 = "△";
                        CanvasEditor.LabelBackColor2 = System.Windows.Media.Color.FromArgb(255, 255, 255, c);
                        break;
                    case CalculateExfoliationResult.NG:
                        CanvasEditor.LabelText2 = "×";
                        CanvasEditor.LabelBackColor2 = System.Windows.Media.Color.FromArgb(255, 255, c, c);
                        break;
                    case CalculateExfoliationResult.LineDetectionFailed:
                        CanvasEditor.LabelText2 = "―";
                        CanvasEditor.LabelBackColor2 = System.Windows.Media.Color.FromArgb(255, c, c, c);
                        break;
                }

                // The colour label also prefers the edited colour and falls back to White when no
                // colour is known.
                var lineColor = (SelectedEntity?.ModifiedItem?.Color) ?? (SelectedEntity?.Color) ?? Teldalia.TrafficLane.Checker.Model.Enum.LineColor.White;

                // 区画線色ラベル
                switch (lineColor)
                {
                    case Teldalia.TrafficLane.Checker.Model.Enum.LineColor.White:
                        // Alpha 220 of 255 leaves the label background slightly transparent.
                        // Colours other than White and Orange get a black background.
                        CanvasEditor.LabelBackColor = System.Windows.Media.Color.FromArgb(220, 255, 255, 255);
                        break;
                    case Teldalia.TrafficLane.Checker.Model.Enum.LineColor.Orange:
                        CanvasEditor.LabelBackColor = System.Windows.Media.Color.FromArgb(220, 255, 215, 0);
                        break;
                    default:
                        CanvasEditor.LabelBackColor = System.Windows.Media.Color.FromArgb(220, 0, 0, 0);
                        break;
                }
                
                // 矩形を表示。※canvas.Childrenの再初期化がタイムラグあるので注意
                CanvasEditor.SetSelected(rect);

                // 自動で最大表示モードに変更
                CanvasEditor.ZoomMode = ViewerZoomMode.AllView;

                //ファイル名
                SetMessageLabel();

                // Unloads the images of the item shown before this change. Together with the
                // assignment at the end, at most one item's images are held through these two
                // fields.
                oldResultImage?.Unload();
                oldSearchImage?.Unload();

                oldResultImage = null;
                oldSearchImage = null;

                // Shares countForGC with the loading loop. Each selection change also advances it
                // before the next load resets it.
                countForGC++;

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                // Remembers the newly shown item's images so that the next selection change can
                // unload them.
                if (SelectedEntity != null)
                {
                    oldResultImage = SelectedEntity.ResultImage;
                    oldSearchImage = SelectedEntity.SearchImage;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failing refresh leaves the previous labels
                // on screen but never stops navigation.
                ExceptionHelper.WriteErrorLog(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// マッチ領域が編集されたときの処理です
        /// </summary>
        void CanvasEditor_RectEdited(object sender, RectEditedEventArgs e)
        {
            var value = e.Value;
            // Assumes an item is selected when the canvas reports an edit; the rectangle edit
            // creates ModifiedItem just like the property setters.
            if (SelectedEntity.ModifiedItem == null)
            {
                SelectedEntity.ModifiedItem = new CheckResultItem();
            }

            // Casting truncates each WPF double toward zero, e.g. X 10.7 becomes 10 and Width 99.9
            // becomes 99.
            SelectedEntity.ModifiedItem.MatchedRectangle = new OpenCvSharp.Rect((int)value.X, (int)value.Y, (int)value.Width, (int)value.Height);
            SelectedEntity.ModifiedItem.ModifiedDateTime = DateTime.Now;

            // The first edit of any item enables the modify command.
            ChangeModifyCommandStatus();
            OnEntityPropertyChanged();
        }

        /// <summary>
        /// エンティティを読み込みます。
        /// </summary>
        /// <param name="checkResultId">診断結果 ID</param>
        /// <param name="selectedEntity">選択状態にする対象</param>
        async Task LoadEntitiesAsync(int checkResultId, CheckResultItem selectedEntity = null)
        {
            try
            {
                // Images of the previous list are disposed before the list is cleared.
                // Dispose(true) is used here, while Dispose() is used in Dispose.
                foreach (var item in Entities)
                {
                    item.ResultImage.Dispose(true);
                    item.SearchImage.Dispose(true);
                }

                // The collection is bound to the view, so it is cleared on the dispatcher thread,
                // as are the additions below.
                this.DispatcherObject.Dispatcher.Invoke(Entities.Clear);
                
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                // 選択された診断結果 ID から診断結果の詳細を取得します。
                var items = await this.ServiceContext.GetAsync(new CheckResultItemsRequest { CheckResultId = checkResultId });

                var itemsCount = items.Count();
                var itemsIndex = 0;
                // The progress bar counts items, and each of the two passes below counts from 1 to
                // itemsCount again.
                this.Progress.Set(itemsCount);

                // 撮影日時を読み込んでおきます
                foreach (var item in items)
                {
                    itemsIndex++;
                    this.Progress.Value = itemsIndex;
                    this.BusyContent = $"ファイル確認中... ({itemsIndex} / {itemsCount})";

                    // Reads each item's DateTaken and discards it. The first pass touches the
                    // value that the sorted second pass orders by, and reports progress while
                    // doing so.
                    _ = item?.ResultImage.DateTaken;
                }

                itemsIndex = 0;

                // Items are listed in order of their result image's DateTaken.
                foreach (var item in items.OrderBy(x => x.ResultImage.DateTaken))
                {
                    itemsIndex++;
                    this.Progress.Value = itemsIndex;
                    this.BusyContent = $"診断結果を読み込み中... ({itemsIndex} / {itemsCount})";

                    // 位置は緯度経度が無い場合はEXIFデータから緯度経度のキャッシュを作成
                    if ((item.Latitude == null || item.Longitude == null) ||
                        (item.FilePathAfterGotLatLng != item.ResultImage.FilePath))
                    {
                        // Latitude and longitude are read from EXIF when either is missing or when
                        // they were cached for another file path. The path is stored afterwards,
                        // so an unchanged file skips this read on later loads.
                        var response = this.ServiceContext.Get(new ExifRequest { BitmapFrame = item.ResultImage.BitmapFrame });

                        // キャッシュを作成
                        item.Latitude = Utility.Location.Marker.GetGeoLocationFromGpsValue(response.GeoTag?.Latitude);
                        item.Longitude = Utility.Location.Marker.GetGeoLocationFromGpsValue(response.GeoTag?.Longitude);
                        item.FilePathAfterGotLatLng = item.ResultImage.FilePath;

                        // The bitmap frame was needed only for the EXIF read and is released
                        // straight away.
                        item.ResultImage.UnloadBitmapFrame();
                        item?.ResultImage?.UnloadBitmapFrame();
                    }
                    
                    DispatcherObject.Dispatcher.Invoke(() =>
                    {
                        // A criterion whose Display is empty is rebuilt from the rating in its
                        // metadata. Any exception leaves the stored criterion as it was.
                        if (item.CalculateExfoliationCriterion != null && string.IsNullOrEmpty(item.CalculateExfoliationCriterion.Display))
                        {
                            try
                            {
                                item.CalculateExfoliationCriterion = CheckService.GetCalculateExfoliationCriterion(item.CalculateExfoliationCriterion.Metadata?.Rating);
                            }
                            catch (Exception)
                            {
                                 // ストリーム切れのとき。キャッシュくずれか何か
                            }
                        }

                        // Items are added one by one, so the list fills in while loading goes on.
                        Entities.Add(item);
                    });

                    // The images of each listed item are unloaded right after it is added, so the
                    // loop keeps no item's image in memory.
                    if (item.SearchImage != null)
                        item.SearchImage.Unload();

                    if (item.ResultImage != null)
                        item.ResultImage.Unload();  

                    // メモリ確保量を確認
                    countForGC += 1;
                    // Collects on every third item when the counter starts at 0: it goes 1, 2, 3,
                    // and at 3 it collects and resets. A counter carried over from selection
                    // changes can make the first collection come sooner.
                    if (countForGC > 2)
                    {
                        countForGC = 0;
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }
                }
                // Progress is reset here only on success. An exception skips it and goes straight
                // to the log.
                Progress.Reset();

                selectedImageQueue = new List<TrafficLaneImage>();
                // Both image-size calls see the whole loaded list, so they run after the loop has
                // finished.
                TrafficLaneImage.SetMemorySize(Entities.Select(x => x.ResultImage));
                maxImageSize = CheckService.GetMaxImageSize(Entities.Select(x => x.ResultImage));

                if (Entities.Any())
                {
                    DispatcherObject.Dispatcher.Invoke(() =>
                    {
                        // With a target item, First looks it up by CheckResultItemId and throws
                        // InvalidOperationException if it is absent, which the catch logs.
                        // Otherwise the first item in date order is chosen.
                        var entity = (selectedEntity != null ? Entities.First(x => x.CheckResultItemId == selectedEntity.CheckResultItemId) : Entities.FirstOrDefault());
                        SelectedEntity = entity;
                        return entity;
                    });
                }

                // The counter is reset so that the next load starts counting from zero.
                countForGC = 0;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

            }
            catch (Exception ex)
            {
                // Load errors are logged and not rethrown, so the view stays with whatever items
                // were added before the failure.
                ExceptionHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 移動します。
        /// </summary>
        /// <param name="toNext">前へ移動する場合は False</param>
        void Move(bool toNext)
        {
            // Moves the bound collection view rather than an index, so sorting or filtering in the
            // view decides what comes next.
            if (toNext)
            {
                this.EntitiesView.MoveCurrentToNext();
            }
            else
            {
                this.EntitiesView.MoveCurrentToPrevious();
            }

            // Stepping past either end leaves CurrentItem null, so navigation wraps around. With
            // three items, next from the third selects the first, and previous from the first
            // selects the third.
            if (this.EntitiesView.CurrentItem == null)
            {
                if (toNext)
                    this.EntitiesView.MoveCurrentToFirst();
                else
                    this.EntitiesView.MoveCurrentToLast();
            }

            // The view's current item becomes the selection, which sets off the selection refresh.
            this.SelectedEntity = (CheckResultItem)this.EntitiesView.CurrentItem;
        }

        /// <summary>
        /// 拡大縮小表示します。
        /// </summary>
        /// <param name="isMagnify">拡大する場合は True</param>
        void ZoomMagOrRed(bool isMagnify)
        {
            if (isMagnify) CanvasEditor.Magnifying();
            else CanvasEditor.Reducing();
        }

        /// <summary>
        /// 拡大縮小モードを変更します。
        /// </summary>
        /// <param name="mode">表示モード</param>
        void SetZoomMode(ViewerZoomMode mode)
        {
            CanvasEditor.ZoomMode = mode;
        }

        async Task DeleteAsync()
        {
            // Every selected item is toggled: an item already marked for deletion is unmarked by
            // running delete again. Each one is also marked as checked.
            foreach (var item in SelectedEntities.ToList()) // 複数選択対応（一覧の更新で選択が変わるので複製を回す）
            {
                await this.ServiceContext.PutAsync(new CheckResultItemUpdateRequest(item)
                {
                    IsToDelete = !item.IsToDelete,
                    HasBeenChecked = true,
                });

                // Only the changed item is refreshed. The list is not reloaded.
                NotifyEntityPropertyChanged(item);
            }
        }

        /// <summary>
        /// データをバイナリから読み戻す
        /// </summary>
        /// <param name="item"></param>
        void CheckEntityBitmap(CheckResultItem item)
        {
            // Releases the loaded data of an image whose WriteableBitmap is null; a null item is
            // ignored.
            if (item == null) return;

            if(item.ResultImage.WriteableBitmap == null)
            {
                item.ResultImage.Unload();
            }
        }

        /// <summary>
        /// 修正処理です。
        /// </summary>
        async Task ModifyAsync()
        {
            try
            {
                // Line colour checks run in their modify mode from here on. This method does not
                // set the mode back.
                LineColorCheckManager.LineColorCheckMode = LineColorCheckModes.ForModify;

                // ファイルを検索。
                var resultGroups = Entities
                    .GroupBy(x => x.ResultImage.FilePath)
                    .Where(x => x.Any(y => y.IsModified));

                // ファイルの数を取得。
                var itemsCount = resultGroups.Count();
                var itemsIndex = 0;

                // 進捗情報を初期化。
                this.Progress.Set(itemsCount);
                this.BusyContent = $"修正中... ({itemsIndex} / {itemsCount})";

                // Groups are image files that hold at least one modified item. The inner loop
                // still handles every item of such a file, since the rectangles of all of them are
                // redrawn onto the shared result image.
                foreach (var resultGroup in resultGroups)
                {
                    // Empty for the first item of a group. Afterwards it holds the path returned
                    // by the previous SaveImage, and that path is passed into UpdateExif for the
                    // next item.
                    var resultImageFilePath = string.Empty;

                    // 事前検索結果より元画像オブジェクトを作成し、検査結果オブジェクトの検査結果画像とする。（後続処理で境界線の描画を行う）
                    var resultImage = new TrafficLaneImage(resultGroup.First().ResultImage.FilePath, false);
                    // Created from the first item's rectangle. The later items of the same file
                    // only add their rectangles to it.
                    TrafficLaneImage orignalResultImage = null;

                    foreach (var item in resultGroup)
                    {
                        var itemImage = item.ResultImage;
                        _ = item.SearchImage;
                        // The effective rectangle, position and colour prefer the edit and
                        // otherwise take the stored values, which must then be present, since
                        // .Value is used.
                        var initRect = item.ModifiedItem?.MatchedRectangle ?? item.MatchedRectangle.Value;
                        var position = item.ModifiedItem?.Position ?? item.Position.Value;
                        var lineColor = item.ModifiedItem?.Color ?? item.Color.Value;

                        var positionString = position.ToString();
                        // The template is the one whose file name starts with the position name,
                        // e.g. a Left position matches a name that begins with "Left".
                        // SingleOrDefault throws when more than one name matches.
                        var templateImage = CheckResult.TemplateImages?.SingleOrDefault(x => x.FileName.StartsWith(positionString));

                        // Starts as the edited criterion, or else the stored one. The step after
                        // the exfoliation run may replace it.
                        var criterion = item.ModifiedItem?.CalculateExfoliationCriterion ?? item.CalculateExfoliationCriterion;

                        // 境界線を引くため
                        if (orignalResultImage == null)
                        {
                            orignalResultImage = CheckService.CreateResultImage(resultImage, initRect);
                        }
                        else
                        {
                            CheckService.DrawMatchedRectangle(orignalResultImage, initRect);
                        }

                        // Stays null unless the colour-check rate passes ColorThreshold. In that
                        // case Rate falls back to the item's stored rate, and the criterion rule
                        // below falls back to DefaultCriterion.
                        CalculateExfoliationResponse calculateExfoliationResponse = null;

                        // ハフ変換
                        var houghLiningResponse = await CheckService.RunHoughLiningAsync(
                            resultImage,
                            initRect,
                            position,
                            lineColor,
                            templateImage?.BaseLines,
                            templateImage?.MatchedRectangle,
                            templateImage != null);

                        // カラーチェック
                        var lineColorCheckResponse = await CheckService.RunLineColorCheckAsync(
                            houghLiningResponse?.MatchedImage, houghLiningResponse?.Points, resultImage, 
                            initRect, lineColor, houghLiningResponse?.Lines, templateImage?.RoadGammaAverage);

                        // A null colour-check response gives a null rate. A null rate fails the
                        // threshold comparison, so exfoliation is not calculated.
                        // 検査
                        if (lineColorCheckResponse?.Rate > Properties.Settings.Default.ColorThreshold)
                        {
                            // The contour colour comes from the edited criterion when an edit
                            // exists, and otherwise from the stored one. It is null unless that
                            // criterion is a TemplateMatchingCriterion.
                            var contourColor = (item.ModifiedItem == null) ? (item.CalculateExfoliationCriterion as TemplateMatchingCriterion)?.Scalar : (item.ModifiedItem.CalculateExfoliationCriterion as TemplateMatchingCriterion)?.Scalar;
                            
                            calculateExfoliationResponse = await CheckService.RunCalculateExfoliationAsync( 
                                houghLiningResponse?.MatchedImage, houghLiningResponse?.MatchedBitmap, houghLiningResponse?.AntiNoiseBitmap, 
                                houghLiningResponse?.Points, resultImage, orignalResultImage, initRect, 
                                houghLiningResponse?.Lines, lineColor,
                                disposesPointedImage: true,
                                defaultContourColor: contourColor);
                        }

                        // An item that was edited without choosing a criterion takes the criterion
                        // matched by the re-run, or DefaultCriterion. Unedited items and
                        // user-chosen criteria keep the criterion set above.
                        if (item.ModifiedItem != null && item.ModifiedItem.CalculateExfoliationCriterion == null)
                            criterion = calculateExfoliationResponse?.MatchedCriterion ?? CheckService.DefaultCriterion;

                        // データ書き出し
                        var exifResponse = CheckService.UpdateExif(resultImage, orignalResultImage, criterion.Metadata, position, resultImageFilePath);

                        // 保存
                        resultImageFilePath = CheckService.SaveImage(exifResponse.Encoder, Path.GetDirectoryName(resultImage.FilePath), orignalResultImage.FileName);

                        if (orignalResultImage != null)
                        {
                            try
                            {
                                // The image is unloaded with a factory that reads the saved file
                                // back into a Mat, so a later access to the image loads the new
                                // version from disk.
                                orignalResultImage.Unload(() => new Mat(resultImageFilePath));
                            }
                            catch (FileNotFoundException)
                            {
                                // When the saved file is not found, the image is saved once more
                                // and the unload is tried again with the same path.
                                CheckService.SaveImage(exifResponse.Encoder, Path.GetDirectoryName(resultImage.FilePath), orignalResultImage.FileName);

                                orignalResultImage.Unload(() => new Mat(resultImageFilePath));
                            }
                        }

                        //　元データの読み取りからの書き戻し
                        var modifiedItem = new CheckResultItemUpdateRequest(item)
                        {
                            ModifiedItem = null,
                            CheckResultItemId = item.CheckResultItemId,
                            ResultImage = orignalResultImage,
                            MatchedRectangle = initRect,
                            Rate = calculateExfoliationResponse?.Rate ?? item.Rate,
                            CalculateExfoliationCriterion = criterion,
                            Position = position,
                            Color = lineColor,
                            ModifiedDateTime = item.ModifiedItem?.ModifiedDateTime,
                            IsToDelete = item.IsToDelete,
                            HasBeenChecked = item.HasBeenChecked,
                        };

                        // The write-back stores the effective values as the item's own and sends
                        // ModifiedItem as null, so the edit is cleared once the update is stored.
                        await ServiceContext.PutAsync(modifiedItem);

                        // When the EXIF step produced a memory buffer, that buffer is disposed.
                        // Otherwise the source image is unloaded here instead.
                        if (exifResponse.Memory != null)
                        {
                            exifResponse.Memory.Dispose();
                            exifResponse.Memory = null;
                        }
                        else
                        {
                            resultImage?.UnloadBitmapFrame();
                            resultImage?.Unload();
                        }
                        exifResponse.Metadata = null;
                        exifResponse.Encoder = null;

                        itemImage?.Unload();

                        // The Hough intermediates are unloaded per item. The response is read
                        // without a null check here, although the calls above use ?.
                        houghLiningResponse.BinaryImage?.Unload();
                        houghLiningResponse.LinedImage?.Unload();

                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();

                        // Clearing the locals drops the last references before the next item, for
                        // the collections that run at the end of each item.
                        itemImage = null;
                        initRect = new OpenCvSharp.Rect();
                        templateImage = null;
                        criterion = null;
                        calculateExfoliationResponse = null;
                        houghLiningResponse = null;
                        exifResponse = null;
                    }
                    // The group's shared images are released only after all items of the file are
                    // done, because every item draws onto them.
                    resultImage?.UnloadBitmapFrame();
                    resultImage?.Unload();

                    orignalResultImage?.UnloadBitmapFrame();
                    orignalResultImage?.Unload();

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();

                    // Each entity's images are unloaded before and after the refresh, so the
                    // refresh does not leave old image data in memory.
                    foreach (var entity in resultGroup) // 再読み込み
                    {
                        entity.ResultImage?.Unload();
                        entity.SearchImage?.Unload();

                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();

                        NotifyEntityPropertyChanged(entity);

                        entity.ResultImage?.Unload();
                        entity.SearchImage?.Unload();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }

                    // ログのバックアップを裏で作る
                    if (Data is int id)
                    {
                        // The log backup is written only when the view was opened with an explicit
                        // result id in Data. It is written again after every file.
                        var lines = await ServiceContext.GetAsync(new CheckResultItemLogStringsRequest() { CheckResultId = id });
                        ResultLogManager.DoOutResultBackupData(lines);
                    }

                    // 進捗を更新
                    itemsIndex++;
                    this.Progress.Value = itemsIndex;
                    this.BusyContent = $"修正中... ({itemsIndex} / {itemsCount})";
                }

                // The counter is reset while the progress is being finished, just as after
                // loading.
                countForGC = 0;

                // Re-runs the selection refresh so the canvas shows the written-back rectangle,
                // labels and result of the current item.
                this.OnPropertyChanged(nameof(this.CalculateExfoliationResult));
                this.OnSelectedEntityChanged();
                this.Progress.Reset();
                this.BusyContent = string.Empty;
            }
            catch (Exception ex)
            {
                // An exception stops the remaining files and is logged. Files already processed
                // keep their saved images and updates.
                ExceptionHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// キャンセル処理です。
        /// </summary>
        void Cancel()
        {
            // Only an item with IsModified true is reset. Cancelling with no selection or no edit
            // changes nothing.
            if (SelectedEntity?.IsModified != true)
                return;

            // Dropping ModifiedItem discards all of this item's edits at once: position, colour,
            // criterion and rectangle.
            SelectedEntity.ModifiedItem = null;
            OnSelectedEntityChanged();
        }

        /// <summary>
        /// 削除コマンドのビジー状態を指定します。
        /// </summary>
        /// <param name="isBusy">ビジー状態の場合は True</param>
        void ChangeDeleteCommandStatus(bool isBusy = false)
        {
            // Delete is disabled when nothing is selected, even if isBusy is false.
            DeleteCommand.IsBusy = isBusy || SelectedEntity == null;
        }

        /// <summary>
        /// 修正コマンドのビジー状態を指定します。
        /// </summary>
        /// <param name="isBusy">ビジー状態の場合は True</param>
        void ChangeModifyCommandStatus(bool isBusy = false)
        {
            // Modify is disabled until any item in the list has an edit, whichever item is
            // selected.
            ModifyCommand.IsBusy = (isBusy || ShouldModifyCommandBeBusy);
        }

        /// <summary>
        /// 次へコマンドのビジー状態を指定します。
        /// 移動先がない時にビジーとします。
        /// </summary>
        /// <param name="isBusy">ビジー状態の場合は True</param>
        void ChangeMoveNextCommandStatus(bool isBusy = false)
        {
            // NextCommand can be null when the index changes before OnInitializedAsync has created
            // the commands.
            if (this.NextCommand == null)
                return;

            // CanMoveNext comes from the base class, and HasReachedEnd uses the same value for the
            // end callout.
            this.NextCommand.IsBusy = (isBusy || !CanMoveNext);
        }

        /// <summary>
        /// 前へコマンドのビジー状態を指定します。
        /// 移動先がない時にビジーとします。
        /// </summary>
        /// <param name="isBusy">ビジー状態の場合は True</param>
        void ChangeMovePreviousCommandStatus(bool isBusy = false)
        {
            if (PreviousCommand == null)
                return;

            PreviousCommand.IsBusy = (isBusy || !CanMovePrevious);
        }

        /// <summary>
        /// 診断結果のプロパティを設定します。
        /// </summary>
        /// <param name="storage">ストレージ</param>
        /// <param name="value">値</param>
        /// <param name="propertyName">プロパティ名</param>
        void SetCheckResultProperty(ref CheckResult storage, CheckResult value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // SetProperty reports whether the value changed, so assigning the same result again
            // starts no reload.
            if (this.SetProperty(ref storage, value, propertyName))
            {
                // The load is started and not awaited, so the setter returns before the items
                // arrive.
                RunBusyActionAsync(() => LoadEntitiesAsync(value.CheckResultId), "診断結果を読み込み中...").Forget();
            }
        }

        private void SetMessageLabel()
        {
            try
            {
                // A null Rate gives an empty string and the text stays empty. Otherwise it is
                // formatted as a percentage with one decimal, e.g. 0.1234 becomes 12.3%.
                var rateText = SelectedEntity.Rate.ToString();
                if (rateText.Length > 0)
                {
                    rateText = $"{SelectedEntity.Rate.Value.ToString("0.0%")}";
                }
                // Positions other than Left, Right and Both leave the side text empty.
                var side = string.Empty;
                if (SelectedEntity.Position == Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Left)
                {
                    side = "左";
                }
                else if (SelectedEntity.Position == Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Right)
                {
                    side = "右";
                }
                else if (SelectedEntity.Position == Teldalia.TrafficLane.Checker.Model.Enum.LinePosition.Both)
                {
                    side = "両";
                }
                // The label uses the stored position and criterion, not the edited ones. With no
                // selection the catch clears both labels.
                MessageStringData = @"  " + "No." + SelectedEntity.CheckResultItemId.ToString() + @"　" + SelectedEntity.ResultImage.FileName + @"　" + rateText + @"　" + SelectedEntity.CalculateExfoliationCriterion?.Display + @"　　　" + side + @"側の区画線です";

                // Counts the items marked as checked, e.g. five items with two checked show
                // [チェック済: 2/5].
                var all = Entities.Count;
                var done = 0;
                foreach (var x in Entities)
                {
                    if (x.HasBeenChecked)
                        done++;
                }
                // Shows the folder of the selected item's result image rather than the file name.
                string folder = Path.GetDirectoryName(SelectedEntity.ResultImage.FilePath);

                MessageEditStatus = $"{folder}  [チェック済: {done}/{all}]";

            }
            catch
            {
                // Any failure while building the labels, such as no selection, clears both labels
                // instead of leaving stale text.
                MessageStringData = string.Empty;
                MessageEditStatus = string.Empty;
            }
        }
    }
}
