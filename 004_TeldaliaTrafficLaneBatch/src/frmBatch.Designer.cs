namespace Teldalia.TrafficLane.Batch
{
    partial class frmBatch
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblRootFolder = new System.Windows.Forms.Label();
            this.txtRootFolder = new System.Windows.Forms.TextBox();
            this.btnSelectFolder = new System.Windows.Forms.Button();
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.trvFolder = new System.Windows.Forms.TreeView();
            this.dgvTarget = new System.Windows.Forms.DataGridView();
            this.lblLeftLineColor = new System.Windows.Forms.Label();
            this.cmbLeftLineColor = new System.Windows.Forms.ComboBox();
            this.lblRightLineColor = new System.Windows.Forms.Label();
            this.cmbRightLineColor = new System.Windows.Forms.ComboBox();
            this.btnSetLineColor = new System.Windows.Forms.Button();
            this.chkAIRoadArea = new System.Windows.Forms.CheckBox();
            this.lblTargetComment = new System.Windows.Forms.Label();
            this.prgTarget = new System.Windows.Forms.ProgressBar();
            this.lblUnitComment = new System.Windows.Forms.Label();
            this.prgUnit = new System.Windows.Forms.ProgressBar();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.timerProgress = new System.Windows.Forms.Timer(this.components);
            this.imlFolder = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitMain)).BeginInit();
            this.splitMain.Panel1.SuspendLayout();
            this.splitMain.Panel2.SuspendLayout();
            this.splitMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTarget)).BeginInit();
            this.SuspendLayout();
            // 
            // lblRootFolder
            // 
            this.lblRootFolder.AutoSize = true;
            this.lblRootFolder.Location = new System.Drawing.Point(12, 15);
            this.lblRootFolder.Name = "lblRootFolder";
            this.lblRootFolder.Size = new System.Drawing.Size(77, 12);
            this.lblRootFolder.TabIndex = 0;
            this.lblRootFolder.Text = "対象フォルダー";
            // 
            // txtRootFolder
            // 
            this.txtRootFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRootFolder.Location = new System.Drawing.Point(95, 12);
            this.txtRootFolder.Name = "txtRootFolder";
            this.txtRootFolder.ReadOnly = true;
            this.txtRootFolder.Size = new System.Drawing.Size(789, 19);
            this.txtRootFolder.TabIndex = 1;
            // 
            // btnSelectFolder
            // 
            this.btnSelectFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectFolder.Location = new System.Drawing.Point(890, 10);
            this.btnSelectFolder.Name = "btnSelectFolder";
            this.btnSelectFolder.Size = new System.Drawing.Size(82, 23);
            this.btnSelectFolder.TabIndex = 2;
            this.btnSelectFolder.Text = "参照...";
            this.btnSelectFolder.UseVisualStyleBackColor = true;
            this.btnSelectFolder.Click += new System.EventHandler(this.btnSelectFolder_Click);
            // 
            // splitMain
            // 
            this.splitMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitMain.Location = new System.Drawing.Point(12, 41);
            this.splitMain.Name = "splitMain";
            // 
            // splitMain.Panel1
            // 
            this.splitMain.Panel1.Controls.Add(this.trvFolder);
            // 
            // splitMain.Panel2
            // 
            this.splitMain.Panel2.Controls.Add(this.dgvTarget);
            this.splitMain.Size = new System.Drawing.Size(960, 446);
            this.splitMain.SplitterDistance = 300;
            this.splitMain.TabIndex = 3;
            // 
            // trvFolder
            // 
            this.trvFolder.CheckBoxes = true;
            this.trvFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvFolder.ImageIndex = 0;
            this.trvFolder.ImageList = this.imlFolder;
            this.trvFolder.Location = new System.Drawing.Point(0, 0);
            this.trvFolder.Name = "trvFolder";
            this.trvFolder.SelectedImageIndex = 0;
            this.trvFolder.Size = new System.Drawing.Size(300, 446);
            this.trvFolder.TabIndex = 0;
            // 
            // dgvTarget
            // 
            this.dgvTarget.AllowUserToAddRows = false;
            this.dgvTarget.AllowUserToDeleteRows = false;
            this.dgvTarget.AllowUserToResizeRows = false;
            this.dgvTarget.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvTarget.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTarget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvTarget.Location = new System.Drawing.Point(0, 0);
            this.dgvTarget.Name = "dgvTarget";
            this.dgvTarget.ReadOnly = true;
            this.dgvTarget.RowHeadersVisible = false;
            this.dgvTarget.RowTemplate.Height = 21;
            this.dgvTarget.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTarget.Size = new System.Drawing.Size(656, 446);
            this.dgvTarget.TabIndex = 0;
            // 
            // lblLeftLineColor
            // 
            this.lblLeftLineColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLeftLineColor.AutoSize = true;
            this.lblLeftLineColor.Location = new System.Drawing.Point(12, 501);
            this.lblLeftLineColor.Name = "lblLeftLineColor";
            this.lblLeftLineColor.Size = new System.Drawing.Size(41, 12);
            this.lblLeftLineColor.TabIndex = 4;
            this.lblLeftLineColor.Text = "左車線";
            // 
            // cmbLeftLineColor
            // 
            this.cmbLeftLineColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmbLeftLineColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLeftLineColor.FormattingEnabled = true;
            this.cmbLeftLineColor.Items.AddRange(new object[] {
            "なし",
            "白",
            "黄"});
            this.cmbLeftLineColor.Location = new System.Drawing.Point(59, 497);
            this.cmbLeftLineColor.Name = "cmbLeftLineColor";
            this.cmbLeftLineColor.Size = new System.Drawing.Size(70, 20);
            this.cmbLeftLineColor.TabIndex = 5;
            // 
            // lblRightLineColor
            // 
            this.lblRightLineColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRightLineColor.AutoSize = true;
            this.lblRightLineColor.Location = new System.Drawing.Point(145, 501);
            this.lblRightLineColor.Name = "lblRightLineColor";
            this.lblRightLineColor.Size = new System.Drawing.Size(41, 12);
            this.lblRightLineColor.TabIndex = 6;
            this.lblRightLineColor.Text = "右車線";
            // 
            // cmbRightLineColor
            // 
            this.cmbRightLineColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmbRightLineColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRightLineColor.FormattingEnabled = true;
            this.cmbRightLineColor.Items.AddRange(new object[] {
            "なし",
            "白",
            "黄"});
            this.cmbRightLineColor.Location = new System.Drawing.Point(192, 497);
            this.cmbRightLineColor.Name = "cmbRightLineColor";
            this.cmbRightLineColor.Size = new System.Drawing.Size(70, 20);
            this.cmbRightLineColor.TabIndex = 7;
            // 
            // btnSetLineColor
            // 
            this.btnSetLineColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSetLineColor.Location = new System.Drawing.Point(278, 495);
            this.btnSetLineColor.Name = "btnSetLineColor";
            this.btnSetLineColor.Size = new System.Drawing.Size(120, 23);
            this.btnSetLineColor.TabIndex = 8;
            this.btnSetLineColor.Text = "選択行に設定";
            this.btnSetLineColor.UseVisualStyleBackColor = true;
            this.btnSetLineColor.Click += new System.EventHandler(this.btnSetLineColor_Click);
            // 
            // chkAIRoadArea
            // 
            this.chkAIRoadArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkAIRoadArea.AutoSize = true;
            this.chkAIRoadArea.Enabled = false;
            this.chkAIRoadArea.Location = new System.Drawing.Point(420, 499);
            this.chkAIRoadArea.Name = "chkAIRoadArea";
            this.chkAIRoadArea.Size = new System.Drawing.Size(137, 16);
            this.chkAIRoadArea.TabIndex = 9;
            this.chkAIRoadArea.Text = "AI道路エリアを利用する";
            this.chkAIRoadArea.UseVisualStyleBackColor = true;
            // 
            // lblTargetComment
            // 
            this.lblTargetComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTargetComment.Location = new System.Drawing.Point(12, 528);
            this.lblTargetComment.Name = "lblTargetComment";
            this.lblTargetComment.Size = new System.Drawing.Size(960, 15);
            this.lblTargetComment.TabIndex = 10;
            // 
            // prgTarget
            // 
            this.prgTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.prgTarget.Location = new System.Drawing.Point(12, 546);
            this.prgTarget.Name = "prgTarget";
            this.prgTarget.Size = new System.Drawing.Size(960, 16);
            this.prgTarget.TabIndex = 11;
            // 
            // lblUnitComment
            // 
            this.lblUnitComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUnitComment.Location = new System.Drawing.Point(12, 569);
            this.lblUnitComment.Name = "lblUnitComment";
            this.lblUnitComment.Size = new System.Drawing.Size(960, 15);
            this.lblUnitComment.TabIndex = 12;
            // 
            // prgUnit
            // 
            this.prgUnit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.prgUnit.Location = new System.Drawing.Point(12, 587);
            this.prgUnit.Name = "prgUnit";
            this.prgUnit.Size = new System.Drawing.Size(960, 16);
            this.prgUnit.TabIndex = 13;
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.Location = new System.Drawing.Point(652, 617);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(110, 32);
            this.btnStart.TabIndex = 14;
            this.btnStart.Text = "一括処理開始";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(768, 617);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(98, 32);
            this.btnCancel.TabIndex = 15;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(872, 617);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(100, 32);
            this.btnClose.TabIndex = 16;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // timerProgress
            // 
            this.timerProgress.Interval = 200;
            this.timerProgress.Tick += new System.EventHandler(this.timerProgress_Tick);
            // 
            // imlFolder
            // 
            this.imlFolder.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imlFolder.ImageSize = new System.Drawing.Size(16, 16);
            this.imlFolder.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // frmBatch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 661);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.prgUnit);
            this.Controls.Add(this.lblUnitComment);
            this.Controls.Add(this.prgTarget);
            this.Controls.Add(this.lblTargetComment);
            this.Controls.Add(this.chkAIRoadArea);
            this.Controls.Add(this.btnSetLineColor);
            this.Controls.Add(this.cmbRightLineColor);
            this.Controls.Add(this.lblRightLineColor);
            this.Controls.Add(this.cmbLeftLineColor);
            this.Controls.Add(this.lblLeftLineColor);
            this.Controls.Add(this.splitMain);
            this.Controls.Add(this.btnSelectFolder);
            this.Controls.Add(this.txtRootFolder);
            this.Controls.Add(this.lblRootFolder);
            this.MinimumSize = new System.Drawing.Size(800, 500);
            this.Name = "frmBatch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "一括診断";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmBatch_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmBatch_FormClosed);
            this.splitMain.Panel1.ResumeLayout(false);
            this.splitMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitMain)).EndInit();
            this.splitMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTarget)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblRootFolder;
        private System.Windows.Forms.TextBox txtRootFolder;
        private System.Windows.Forms.Button btnSelectFolder;
        private System.Windows.Forms.SplitContainer splitMain;
        private System.Windows.Forms.TreeView trvFolder;
        private System.Windows.Forms.DataGridView dgvTarget;
        private System.Windows.Forms.Label lblLeftLineColor;
        private System.Windows.Forms.ComboBox cmbLeftLineColor;
        private System.Windows.Forms.Label lblRightLineColor;
        private System.Windows.Forms.ComboBox cmbRightLineColor;
        private System.Windows.Forms.Button btnSetLineColor;
        private System.Windows.Forms.CheckBox chkAIRoadArea;
        private System.Windows.Forms.Label lblTargetComment;
        private System.Windows.Forms.ProgressBar prgTarget;
        private System.Windows.Forms.Label lblUnitComment;
        private System.Windows.Forms.ProgressBar prgUnit;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Timer timerProgress;
        private System.Windows.Forms.ImageList imlFolder;
    }
}
