/*
 * Code-behind for the main view: it forwards WPF events to MainViewModel and, in batch mode, hides
 * the window and checks a list of folders one after another. Batch.Batch.FBatch raises three
 * events. RequestInf reports the view-model's state, BatchAction starts DoCheckFolder, and
 * EndMainBatch closes the window. DoCheckFolder starts the view-model's async work without
 * awaiting it. It then polls static flags in Batch.Batch (IsLoadingUnit, IsRunningUnit,
 * IsCancelRun) while pumping messages, and records a status, comment and row colour for each
 * folder. While CheckResultItemsViewModel.IsChecking is true, the window close, the Close command
 * and its CanExecute are all refused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Dialogs;
using Teldalia.TrafficLane.Batch;
using Teldalia.TrafficLane.Checker.Extension;
using Teldalia.TrafficLane.Client.Main.Model.Enum;
using Teldalia.TrafficLane.Client.Main.ViewModel;
using DataFormats=System.Windows.DataFormats;
using DragEventArgs=System.Windows.DragEventArgs;
using DragEventHandler=System.Windows.DragEventHandler;
using UserControl = System.Windows.Controls.UserControl;

namespace Teldalia.TrafficLane.Client.Main.View
{
    /// <summary>
    /// MainView.xaml の相互作用ロジック
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// One-shot timer that gives the host window focus shortly after UpdateView is called; the
        /// Tick handler stops it, so each start focuses the window once.
        /// </summary>
        private DispatcherTimer timerFocus = new DispatcherTimer();

        public MainView()
        {
            this.InitializeComponent();
            this.Loaded += this.MainView_Loaded;
            // TimeSpan(long) counts 100 ns ticks, so 500000 ticks is 50 ms.
            this.timerFocus.Interval = new TimeSpan( 500000 );
            this.timerFocus.Tick += this.TimerFocus_Tick;
        }

        public void UpdateView()
        {
            this.timerFocus.Start();
        }

        private void TimerFocus_Tick( object sender, EventArgs e )
        {
            this.timerFocus.Stop();
            Window.GetWindow(this).Focus();
        }
        private void Win_Closing( object sender, CancelEventArgs e)
        {
            // Subscribed in MainView_Loaded; cancelling the Closing event keeps the window open
            // while a check is running.
            if (CheckResultItemsViewModel.IsChecking)
            {
                e.Cancel = true;
            }
        }

        private void ListBoxSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            var listBox = (ListBox)sender;
            // Scrolls so that the newly selected item stays visible.
            listBox.ScrollIntoView( listBox.SelectedItem );
        }

        private void SourceFolderPreviewDragOver( object sender, DragEventArgs e )
        {
            // Handled is true only when the payload carries a file-drop list; other payloads are
            // left to the default handling.
            e.Handled = e.Data.GetDataPresent( DataFormats.FileDrop );
        }

        private void Image_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var image = (Image)sender;

            var vm = (MainViewModel)this.DataContext;
            // The canvas editor is told the image's rendered size each time it changes.
            vm.CanvasEditor.SetCanvasSize( image.ActualWidth, image.ActualHeight );
        }

        private void SourceFolderDrop( object sender, DragEventArgs e )
        {
            // GetData for FileDrop gives a string array; "as" yields null for anything else, so
            // the first dropped path, or null, is passed on. The call is not awaited, so the next
            // line runs without waiting for it.
            var items = e.Data.GetData( DataFormats.FileDrop ) as string[];
            ((MainViewModel)this.DataContext).SelectSourceFolderAsync( items?.FirstOrDefault() ).Forget();
            ((MainViewModel)this.DataContext).SetCheckShowCheckResultCommandStatus();
        }

        private void MainView_Loaded( object sender, RoutedEventArgs e )
        {
            var vm = (MainViewModel)this.DataContext;
            // The view-model's canvas editor gets the canvas element here, once the DataContext is
            // available at load time.
            vm.CanvasEditor.MainCanvas = this.canvasView;
            vm.SetCheckShowCheckResultCommandStatus();
            var win = Window.GetWindow( this );
            // The Closing handler is attached here because the host window is only reachable
            // through GetWindow once the control is loaded.
            win.Closing += this.Win_Closing;

            // バッチ処理
            if (Batch.Batch.IsBatchProcessing == true)
            {
                var fBatch = Batch.Batch.FBatch;
                if (fBatch != null)
                {
                    // All three handlers are attached before SetAfterSetEvents is called.
                    fBatch.EndMainBatch += this.FBatch_EndMainBatch;
                    fBatch.RequestInf += this.FrmBatch_RequestInf;
                    fBatch.BatchAction += this.FrmBatch_BatchAction;
                    fBatch.SetAfterSetEvents();
                }

                // In batch mode the window stays hidden; it ends through FBatch_EndMainBatch
                // closing it.
                win.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 向こう側からの要求情報
        /// </summary>
        private void FrmBatch_RequestInf( object sender, RequestInfEventArgs e )
        {
            var vm = (MainViewModel)this.DataContext;
            // Reports whether the AI road-area option is visible and the current check status as
            // an int.
            e.CanAIRoadArea = vm.VisibleAIRoadArea == Visibility.Visible;
            e.CheckStatus = (int)vm.CheckStatus;
        }

        /// <summary>
        /// 開始
        /// </summary>
        private void FrmBatch_BatchAction( object sender, BatchActionEventArgs e )
        {
            var vm = (MainViewModel)this.DataContext;
            // The AI road-area choice is copied into the view-model before the check starts, so
            // every folder in this run uses it.
            vm.IsAIRoadArea = e.IsAIRoadArea;

            this.DoCheckFolderAction( e.TargetItems );
        }

        /// <summary>
        /// Actionフォルダマッチング
        /// </summary>
        private void DoCheckFolderAction( List<FolderVDTO> items )
        {
            this.DoCheckFolder( items );
        }


        /// <summary>
        /// フォルダマッチング
        /// </summary>
        private void DoCheckFolder( List<FolderVDTO> items )
        {
            var vm = (MainViewModel)this.DataContext;
            // Cleared at the start of each run; a cancel left over from an earlier run would
            // otherwise mark every folder as cancelled.
            Batch.Batch.IsCancelRun = false;

            //画像フォルダ名リストと合致した、画像フォルダ名groupIIテーブルの行の色を白に戻す
            items.ForEach( f =>this.SetRowColor(f.Row, System.Drawing.Color.FromArgb(255, 255, 255)));
            
            // 合致した、画像フォルダ名リストを順に処理する
            foreach( var item in items )
            {
                try
                {
                    //メモリー使用量を減らす
                    GC.Collect();
                    // Collect, wait for finalizers, then collect again, so objects released by
                    // finalizers are also reclaimed before the next folder.
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    var info = item.Info;
                    info.StartTime = DateTime.Now;

                    vm.LeftLineColor = (Checker.Model.Enum.LineColor)info.LeftLineColor;
                    vm.RightLineColor = (Checker.Model.Enum.LineColor)info.RightLineColor;
                    // For example, FolderPath "D:\data" and FolderName "A" give "D:\data\A
                    // 診断結果\Result.csv"; the later success test only checks that this folder and
                    // file exist.
                    var resultFolder = Path.Combine(item.Info.FolderPath, item.Info.FolderName + " 診断結果");
                    var resultFilePath = Path.Combine(resultFolder, "Result.csv");

                    // 非同期読込中フラグ
                    Batch.Batch.IsLoadingUnit = true;

                    // 終了時は何もしない
                    if (false == Batch.Batch.IsCancelRun)
                    {
                        // 行表示を更新
                        item.Node.TreeView.SelectedNode = item.Node;

                        // 画像フォルダ選択
                        try
                        {
                            // Not awaited; the wait ends when IsLoadingUnit is cleared elsewhere
                            // or a cancel is requested. Meanwhile the loop pumps pending Windows
                            // messages every 100 ms on this thread. On a caught error the folder
                            // is marked Error, the done count advances and continue moves to the
                            // next folder without setting EndTime.
                            vm.SetPictureFolderAsync(item.Info.FolderPath);
                            // 非同期読込の終了を待つ
                            while (Batch.Batch.IsLoadingUnit == true && Batch.Batch.IsCancelRun == false)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(100);
                            }
                        }
                        catch (AggregateException ae)
                        {
                            // Returning true for every inner exception marks them all handled, so
                            // Handle rethrows nothing.
                            ae.Handle(e => true); // エラーを抑制
                            item.Info.FolderStatus = NodeFolderStatuses.Error;
                            Batch.Batch.RunningUnitValue = 0;
                            // 完了数をインクリメント
                            Batch.Batch.RunningTargetIndex++;
                            Batch.Batch.RunningTargetComment = ae.Message;
                            item.Info.FolderComment = ae.Message;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            item.Info.FolderStatus = NodeFolderStatuses.Error;
                            Batch.Batch.RunningUnitValue = 0;
                            // 完了数をインクリメント
                            Batch.Batch.RunningTargetIndex++;
                            Batch.Batch.RunningTargetComment = ex.Message;
                            item.Info.FolderComment = ex.Message;
                            continue;
                        }
                    }

                    if (Batch.Batch.IsCancelRun)
                    {
                        // Reached when a cancel comes before or during loading; the folder is
                        // greyed, but RunningTargetIndex is not advanced.
                        item.Info.FolderStatus = NodeFolderStatuses.Canceled;
                        // 行の背景色をグレーにする
                        this.SetRowColor(item.Row, System.Drawing.Color.FromArgb(220, 220, 220));
                    }
                    else
                    {
                        // 処理フラグオン
                        item.Info.FolderStatus = NodeFolderStatuses.Started;
                        // Set before DoRunAsync starts; the wait below ends when it is cleared
                        // elsewhere or a cancel is requested.
                        Batch.Batch.IsRunningUnit = true;
                        Batch.Batch.IsViewUpdate = true;

                        // 診断実行
                        try
                        {
                            vm.DoRunAsync();
                            // 処理終了を待つ
                            while (Batch.Batch.IsRunningUnit == true && Batch.Batch.IsCancelRun == false)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                // RunningTargetIndex counts finished folders, so with index 2 and
                                // count 10 the text reads "3行目/10行中: " followed by the unit
                                // comment.
                                Batch.Batch.RunningTargetComment = string.Format("{0}行目/{1}行中: {2}", Batch.Batch.RunningTargetIndex + 1, Batch.Batch.RunningTargetCount, Batch.Batch.RunningUnitComment);
                                Batch.Batch.IsViewUpdateDetail = true;
                                Batch.Batch.UpdateDetailIndex = item.Row.Index;
                                Thread.Sleep(100);
                            }

                            // After the run ends, four more 50 ms pumps (about 200 ms) let pending
                            // messages be processed before the result files are checked.
                            for (var q = 0; q < 4; q++)
                            {
                                System.Windows.Forms.Application.DoEvents();
                                Thread.Sleep(50);
                            }
                        }
                        catch (AggregateException ae)
                        {
                            ae.Handle(e => true); // エラーを抑制
                            item.Info.FolderStatus = NodeFolderStatuses.Error;
                            Batch.Batch.RunningUnitValue = 0;
                            // 完了数をインクリメント
                            Batch.Batch.RunningTargetIndex++;
                            Batch.Batch.RunningTargetComment = ae.Message;
                            item.Info.FolderComment = ae.Message;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            item.Info.FolderStatus = NodeFolderStatuses.Error;
                            Batch.Batch.RunningUnitValue = 0;
                            // 完了数をインクリメント
                            Batch.Batch.RunningTargetIndex++;
                            Batch.Batch.RunningTargetComment = ex.Message;
                            item.Info.FolderComment = ex.Message;
                            continue;
                        }

                        Batch.Batch.IsViewUpdate = true;
                        // A cancel during the run marks the folder Canceled and greys it, again
                        // without advancing the done count.
                        if (Batch.Batch.IsCancelRun)
                        {
                            item.Info.FolderStatus = NodeFolderStatuses.Canceled;
                            Batch.Batch.RunningTargetComment = string.Format("{0}行目キャンセル/{1}行中", Batch.Batch.RunningTargetIndex + 1, Batch.Batch.RunningTargetCount);
                            // 行の背景色をグレーにする
                            this.SetRowColor(item.Row, System.Drawing.Color.FromArgb(220, 220, 220));
                        }
                        else
                        {
                            // Success is judged only by the existence of the result folder and
                            // Result.csv, not by a value returned from the run.
                            if (Directory.Exists(resultFolder) && File.Exists(resultFilePath))
                            {
                                item.Info.FolderStatus = NodeFolderStatuses.Success;
                                Batch.Batch.RunningUnitValue = 0;
                                // 完了数をインクリメント
                                Batch.Batch.RunningTargetIndex++;
                                // The index is read after the increment, so the first finished
                                // folder of ten shows "1行目終了/10行中".
                                Batch.Batch.RunningTargetComment = string.Format("{0}行目終了/{1}行中", Batch.Batch.RunningTargetIndex, Batch.Batch.RunningTargetCount);
                                // 行の背景色を水色にする
                                this.SetRowColor(item.Row, System.Drawing.Color.FromArgb(200, 220, 255));
                            }
                            else
                            {
                                item.Info.FolderStatus = NodeFolderStatuses.Error;
                                Batch.Batch.RunningUnitValue = 0;
                                // 完了数をインクリメント
                                Batch.Batch.RunningTargetIndex++;
                                Batch.Batch.RunningTargetComment = string.Format("{0}行目終了/{1}行中", Batch.Batch.RunningTargetIndex, Batch.Batch.RunningTargetCount);
                                // 行の背景色を赤っぽくする
                                this.SetRowColor(item.Row, System.Drawing.Color.FromArgb(255, 200, 200));
                            }
                        }

                        // EndTime is set only for folders that reached the run step, whether they
                        // succeeded, failed or were cancelled during it.
                        info.EndTime = DateTime.Now;
                    }

                    Batch.Batch.IsViewUpdate = true;
                }
                catch (AggregateException ae)
                {
                    // This outer catch handles only AggregateException from the rest of the loop
                    // body, recording it like the inner catches.
                    ae.Handle(e => true); // エラーを抑制
                    item.Info.FolderStatus = NodeFolderStatuses.Error;
                    Batch.Batch.RunningUnitValue = 0;
                    // 完了数をインクリメント
                    Batch.Batch.RunningTargetIndex++;
                    Batch.Batch.RunningTargetComment = ae.Message;
                    item.Info.FolderComment = ae.Message;
                }
            }

            // Once every folder is processed, the running flag is cleared and the progress cancel
            // flag is reset.
            Batch.Batch.IsRunning = false;
            AI.frmProgress.PrgInfo.IsCancelled = false;
        }

        private void SetRowColor(System.Windows.Forms.DataGridViewRow row, System.Drawing.Color color)
        {
            // The row is a WinForms DataGridViewRow; DoCheckFolder uses white to reset, grey for
            // cancelled, light blue for success and pink for failure.
            row.DefaultCellStyle.BackColor = color;
        }

        /// <summary>
        /// 診断処理終了
        /// </summary>
        private void FBatch_EndMainBatch( object sender, EndMainBatchEventArgs e )
        {
            var win = Window.GetWindow( this );
            // Closing still passes through Win_Closing, which cancels it while a check is running.
            win.Close();
        }

        private void CommandBinding_Close( object sender, ExecutedRoutedEventArgs e )
        {
            if (CheckResultItemsViewModel.IsChecking)
            {
                // Ignored while checking, in line with CommandBinding_CanClose reporting false.
                return;
            }

            var win = Window.GetWindow( this );
            win.Close();
        }

        private void CommandBinding_CanClose( object sender, CanExecuteRoutedEventArgs e )
        {
            if (CheckResultItemsViewModel.IsChecking)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        private void UserControl_KeyDown( object sender, KeyEventArgs e )
        {
            var vm = (MainViewModel)this.DataContext;

            switch (e.Key)
            {
                // Shift+F1でAI画像出力と矩形処理の切り替えボタンヲ表示
                case Key.F1:
                    // Equality means Shift alone; Ctrl+Shift+F1 or Alt+Shift+F1 do nothing.
                    if (Keyboard.Modifiers == ModifierKeys.Shift) // Shiftキーが押されていたか
                    {
                        // Toggles between Hidden and Visible; any state other than Hidden,
                        // including Collapsed, becomes Hidden.
                        if (this.checkBoxRunsAll.Visibility == Visibility.Hidden)
                        {
                            this.checkBoxRunsAll.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.checkBoxRunsAll.Visibility = Visibility.Hidden;
                        }
                    }

                    break;
            }
        }
    }
}
