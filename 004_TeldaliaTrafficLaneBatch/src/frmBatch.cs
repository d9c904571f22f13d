/*
 * A screen that lets the user choose a root folder, tick folders in a tree, set left and right
 * lane colours on grid rows, and hand those rows to the caller for processing. The caller
 * subscribes to the three events and then calls SetAfterSetEvents. Every tick change in the tree
 * rebuilds the grid list. Start checks the rows, resets them, fills the shared static Batch
 * progress fields and raises BatchAction. A timer then reads those fields into the progress bars
 * and the grid until the caller clears Batch.IsRunning. The form cannot close while that flag is
 * set, and EndMainBatch is raised once it has closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Teldalia.TrafficLane.Batch
{
    // 一括処理画面
    public partial class frmBatch : Form
    {
        // 処理終了メッセージイベント（画面を閉じた後、呼出元の画面を閉じる）
        public event EndMainBatchEventHandler EndMainBatch;

        // リクエストデータイベント（呼出元の状態を問い合わせる）
        public event RequestInfEventHandler RequestInf;

        // バッチ動作イベント（呼出元へ対象フォルダの処理を指示する）
        public event BatchActionEventHandler BatchAction;

        /// <summary>
        /// Wraps trvFolder and supplies the target nodes that setTargetItems turns into grid rows.
        /// </summary>
        private FolderTreeControl _FolderTree;                                  // フォルダツリー
        /// <summary>
        /// Replaced by a new list on each rebuild and bound to dgvTarget as its DataSource, so the
        /// grid shows exactly these items in this order.
        /// </summary>
        private List<FolderVDTO> _TargetItems = new List<FolderVDTO>();         // 処理対象フォルダ一覧（グリッドの行）
        /// <summary>
        /// Set only in SetAfterSetEvents, and read again by setRunningView so that finishing a run
        /// cannot enable an option the caller did not allow.
        /// </summary>
        private Boolean _CanAIRoadArea = false;                                 // AI道路エリア利用可否

        public frmBatch()
        {
            InitializeComponent();

            setFolderImages();
            // Index 1 (white in the 0 none, 1 white, 2 yellow scale) is the default, and
            // btnSetLineColor_Click copies these indices straight into the rows.
            cmbLeftLineColor.SelectedIndex = 1;
            cmbRightLineColor.SelectedIndex = 1;

            _FolderTree = new FolderTreeControl(trvFolder);
            // Subscribed before any root is set, so every later tick change rebuilds the grid.
            _FolderTree.NodeCheckedChanged += new NodeCheckedChangedEventHandler(FolderTree_NodeCheckedChanged);
        }

        /// <summary>
        /// 呼出元がイベントを登録した後に呼ぶ：呼出元の状態を問い合わせ、画面に反映する
        /// </summary>
        public void SetAfterSetEvents()
        {
            // With no subscriber, e keeps the CanAIRoadArea it was created with.
            RequestInfEventArgs e = new RequestInfEventArgs();
            if (RequestInf != null)
            {
                RequestInf(this, e);
            }

            _CanAIRoadArea = e.CanAIRoadArea;
            chkAIRoadArea.Enabled = _CanAIRoadArea;
            if (!_CanAIRoadArea)
            {
                // Unticks the box while disabling it, so btnStart_Click cannot pass IsAIRoadArea
                // as true when AI is not allowed.
                chkAIRoadArea.Checked = false;
            }
        }

        /// <summary>
        /// 対象フォルダーのツリーを作り、チェックされた写真フォルダを一覧にする
        /// </summary>
        /// <param name="path">対象フォルダー</param>
        public void SetRootFolder(string path)
        {
            txtRootFolder.Text = path;
            _FolderTree.SetRootFolder(path);
            // Runs after the tree is built, because it reads the tree's target nodes.
            setTargetItems();
        }

        // フォルダ種別（NodeFolderTypeの順：対象外、写真、診断結果、AI）のアイコンを作る
        private void setFolderImages()
        {
            // Each colour becomes one image, added in this order, so the order must match the
            // folder-type order given above. Each 16x16 bitmap is a folder shape made of a 6x2 tab
            // at (1,3) over a 14x9 body at (1,5).
            Color[] colors = { Color.DarkGray, Color.Goldenrod, Color.SteelBlue, Color.SeaGreen };
            foreach (Color color in colors)
            {
                Bitmap bmp = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(bmp))
                using (SolidBrush br = new SolidBrush(color))
                {
                    g.FillRectangle(br, 1, 3, 6, 2);
                    g.FillRectangle(br, 1, 5, 14, 9);
                }
                imlFolder.Images.Add(bmp);
            }
        }

        // チェックされた写真フォルダを　グリッドの行にする
        private void setTargetItems()
        {
            _TargetItems = new List<FolderVDTO>();
            foreach (TreeNode node in _FolderTree.GetTargetNodes())
            {
                _TargetItems.Add(new FolderVDTO(node));
            }

            // Setting the source to null before binding the new list makes the grid regenerate its
            // rows from that list.
            dgvTarget.DataSource = null;
            dgvTarget.DataSource = _TargetItems;

            // Gives each item a back reference to its grid row, which holds only because, just
            // after binding, row i shows item i.
            for (int i = 0; i < _TargetItems.Count; i++)
            {
                _TargetItems[i].Row = dgvTarget.Rows[i];
            }
            dgvTarget.AutoResizeColumns();
        }

        private void FolderTree_NodeCheckedChanged(object sender, NodeCheckedChangedEventArgs e)
        {
            setTargetItems();
        }

        private void btnSelectFolder_Click(object sender, EventArgs e)
        {
            string path = Batch.SelectFolder(txtRootFolder.Text);
            // An empty result means no folder was chosen, so the current root and rows stay as
            // they are.
            if (path == "")
            {
                return;
            }
            SetRootFolder(path);
        }

        // 選択行の左右車線の色（0なし 1白 2黄）を設定する
        private void btnSetLineColor_Click(object sender, EventArgs e)
        {
            // Every selected row gets the same pair of indices. The items are changed directly
            // rather than through the grid, so Invalidate is needed to repaint the new values.
            foreach (DataGridViewRow row in dgvTarget.SelectedRows)
            {
                FolderVDTO item = (FolderVDTO)row.DataBoundItem;
                item.Info.LeftLineColor = cmbLeftLineColor.SelectedIndex;
                item.Info.RightLineColor = cmbRightLineColor.SelectedIndex;
            }
            dgvTarget.Invalidate();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            if (_TargetItems.Count == 0)
            {
                MessageBox.Show("処理対象の写真フォルダーがありません。", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // 車線の色が未保有(-1)の行は、診断の色にならないので開始しない
            if (_TargetItems.Exists(item => item.Info.LeftLineColor < 0 || item.Info.RightLineColor < 0))
            {
                MessageBox.Show("車線の色が設定されていない写真フォルダーがあります。", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Clears the results of any earlier run, so the grid shows every row as waiting until
            // the caller reports on it.
            foreach (FolderVDTO item in _TargetItems)
            {
                item.Info.FolderStatus = NodeFolderStatuses.Waiting;
                item.Info.FolderComment = "";
                item.Info.StartTime = null;
                item.Info.EndTime = null;
            }

            // These static fields are the only channel between the caller's work and
            // timerProgress_Tick. IsRunning must be true before the timer starts, or the first
            // tick would end the run view at once.
            Batch.IsCancelRun = false;
            Batch.RunningTargetCount = _TargetItems.Count;
            Batch.RunningTargetIndex = 0;
            Batch.RunningTargetComment = "";
            Batch.RunningUnitValue = 0.0;
            Batch.RunningUnitComment = "";
            Batch.IsRunning = true;

            setRunningView(true);
            timerProgress.Start();

            // 呼出元は全行を処理し終えると Batch.IsRunning を落とす（タイマーで終了を表示する）
            if (BatchAction != null)
            {
                BatchActionEventArgs be = new BatchActionEventArgs();
                // A copy of the list, but it holds the same item objects, so status changes the
                // caller makes on them appear in the grid on the next redraw.
                be.TargetItems = new List<FolderVDTO>(_TargetItems);
                be.IsAIRoadArea = chkAIRoadArea.Checked;
                BatchAction(this, be);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Only sets the shared flag. Neither the view nor the timer changes here, and both
            // wait for Batch.IsRunning to go false.
            Batch.IsCancelRun = true;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        // 進行状況の表示
        private void timerProgress_Tick(object sender, EventArgs e)
        {
            prgTarget.Maximum = Batch.RunningTargetCount;
            // Capped at the count so that Value never exceeds Maximum, which ProgressBar rejects
            // with an exception. For example, an index of 6 with 5 targets shows 5.
            prgTarget.Value = Math.Min(Batch.RunningTargetIndex, Batch.RunningTargetCount);
            lblTargetComment.Text = Batch.RunningTargetComment;
            // The unit value is a fraction scaled to percent and clamped to 0..100. For example,
            // 0.374 shows 37 and 1.2 shows 100.
            prgUnit.Value = Math.Max(0, Math.Min(100, (int)(Batch.RunningUnitValue * 100)));
            lblUnitComment.Text = Batch.RunningUnitComment;

            if (Batch.IsViewUpdate)
            {
                // The caller's flag is cleared before the redraw, so each request causes one
                // resize and repaint.
                Batch.IsViewUpdate = false;
                dgvTarget.AutoResizeColumns();
                dgvTarget.Invalidate();
            }

            if (Batch.IsViewUpdateDetail)
            {
                Batch.IsViewUpdateDetail = false;
                // Out-of-range indices are ignored, because InvalidateRow would throw for them.
                if (Batch.UpdateDetailIndex >= 0 && Batch.UpdateDetailIndex < dgvTarget.Rows.Count)
                {
                    dgvTarget.InvalidateRow(Batch.UpdateDetailIndex);
                }
            }

            // 呼出元の処理が終わった
            if (!Batch.IsRunning)
            {
                // The timer stops first, then a final resize and repaint shows the rows' last
                // status before the controls are re-enabled.
                timerProgress.Stop();
                dgvTarget.AutoResizeColumns();
                dgvTarget.Invalidate();
                setRunningView(false);
            }
        }

        // 処理中は　対象の変更・開始・終了をできなくする
        private void setRunningView(Boolean isRunning)
        {
            btnSelectFolder.Enabled = !isRunning;
            trvFolder.Enabled = !isRunning;
            btnSetLineColor.Enabled = !isRunning;
            // Re-enabled only when the caller allowed AI road area in SetAfterSetEvents.
            chkAIRoadArea.Enabled = !isRunning && _CanAIRoadArea;
            btnStart.Enabled = !isRunning;
            btnClose.Enabled = !isRunning;
            btnCancel.Enabled = isRunning;
        }

        private void frmBatch_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 処理中は閉じない
            if (Batch.IsRunning)
            {
                // Covers closing by the title bar or by the system, which disabling btnClose does
                // not prevent.
                e.Cancel = true;
            }
        }

        private void frmBatch_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (EndMainBatch != null)
            {
                // Raised after every close, so the caller learns that the batch screen has gone.
                EndMainBatch(this, new EndMainBatchEventArgs());
            }
        }
    }
}
