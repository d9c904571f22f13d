namespace MemoCommonUpdater
{
    partial class UploaderForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploaderForm));
            this.AppRootFolderPath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.BeginUploadButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.MyTabs = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ShowHowCreateZip = new System.Windows.Forms.LinkLabel();
            this.FolderBrowserButton = new System.Windows.Forms.Button();
            this.CurrentVersionLabel = new System.Windows.Forms.Label();
            this.ApplicationIDLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.VersionNumber = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.UpdateMemo = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.ZipFilePath = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ViewNotify = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.NotifyHTML = new System.Windows.Forms.TextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.NotyfyPageBrowser = new System.Windows.Forms.WebBrowser();
            this.IndicatorLabel = new System.Windows.Forms.Label();
            this.MyTabs.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // AppRootFolderPath
            // 
            this.AppRootFolderPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AppRootFolderPath.Location = new System.Drawing.Point(18, 133);
            this.AppRootFolderPath.Name = "AppRootFolderPath";
            this.AppRootFolderPath.Size = new System.Drawing.Size(601, 19);
            this.AppRootFolderPath.TabIndex = 0;
            this.AppRootFolderPath.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 118);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(333, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "最新版の入っているアプリケーションのルートフォルダを指定してください。";
            this.label1.Visible = false;
            // 
            // BeginUploadButton
            // 
            this.BeginUploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BeginUploadButton.Location = new System.Drawing.Point(431, 493);
            this.BeginUploadButton.Name = "BeginUploadButton";
            this.BeginUploadButton.Size = new System.Drawing.Size(115, 36);
            this.BeginUploadButton.TabIndex = 2;
            this.BeginUploadButton.Text = "アップロード開始";
            this.BeginUploadButton.UseVisualStyleBackColor = true;
            this.BeginUploadButton.Click += new System.EventHandler(this.BeginUploadButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.Location = new System.Drawing.Point(552, 493);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(104, 36);
            this.CloseButton.TabIndex = 2;
            this.CloseButton.Text = "閉じる";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // MyTabs
            // 
            this.MyTabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MyTabs.Controls.Add(this.tabPage1);
            this.MyTabs.Controls.Add(this.tabPage2);
            this.MyTabs.Controls.Add(this.tabPage3);
            this.MyTabs.ItemSize = new System.Drawing.Size(59, 24);
            this.MyTabs.Location = new System.Drawing.Point(12, 12);
            this.MyTabs.Name = "MyTabs";
            this.MyTabs.SelectedIndex = 0;
            this.MyTabs.Size = new System.Drawing.Size(648, 475);
            this.MyTabs.TabIndex = 3;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.ShowHowCreateZip);
            this.tabPage1.Controls.Add(this.FolderBrowserButton);
            this.tabPage1.Controls.Add(this.CurrentVersionLabel);
            this.tabPage1.Controls.Add(this.ApplicationIDLabel);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.VersionNumber);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.UpdateMemo);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.ZipFilePath);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.AppRootFolderPath);
            this.tabPage1.Location = new System.Drawing.Point(4, 28);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(640, 443);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "最新版内容";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // FolderBrowserButton
            // 
            this.FolderBrowserButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FolderBrowserButton.Location = new System.Drawing.Point(584, 86);
            this.FolderBrowserButton.Name = "FolderBrowserButton";
            this.FolderBrowserButton.Size = new System.Drawing.Size(35, 20);
            this.FolderBrowserButton.TabIndex = 3;
            this.FolderBrowserButton.Text = "...";
            this.FolderBrowserButton.UseVisualStyleBackColor = true;
            this.FolderBrowserButton.Visible = false;
            this.FolderBrowserButton.Click += new System.EventHandler(this.FolderBrowserButton_Click);
            // 
            // CurrentVersionLabel
            // 
            this.CurrentVersionLabel.AutoSize = true;
            this.CurrentVersionLabel.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.CurrentVersionLabel.ForeColor = System.Drawing.Color.Blue;
            this.CurrentVersionLabel.Location = new System.Drawing.Point(147, 191);
            this.CurrentVersionLabel.Name = "CurrentVersionLabel";
            this.CurrentVersionLabel.Size = new System.Drawing.Size(150, 14);
            this.CurrentVersionLabel.TabIndex = 2;
            this.CurrentVersionLabel.Text = "現在のバージョン：0.000";
            // 
            // ApplicationIDLabel
            // 
            this.ApplicationIDLabel.AutoSize = true;
            this.ApplicationIDLabel.Font = new System.Drawing.Font("MS UI Gothic", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.ApplicationIDLabel.Location = new System.Drawing.Point(16, 20);
            this.ApplicationIDLabel.Name = "ApplicationIDLabel";
            this.ApplicationIDLabel.Size = new System.Drawing.Size(112, 15);
            this.ApplicationIDLabel.TabIndex = 1;
            this.ApplicationIDLabel.Text = "ApplicationID: ";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 174);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(229, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "今回のアップデートバージョンを入力してください。";
            // 
            // VersionNumber
            // 
            this.VersionNumber.Location = new System.Drawing.Point(18, 189);
            this.VersionNumber.Name = "VersionNumber";
            this.VersionNumber.Size = new System.Drawing.Size(112, 19);
            this.VersionNumber.TabIndex = 0;
            this.VersionNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 238);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(257, 12);
            this.label3.TabIndex = 1;
            this.label3.Text = "今回アップデートのメモ事項があれば入力してください。";
            // 
            // UpdateMemo
            // 
            this.UpdateMemo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.UpdateMemo.Location = new System.Drawing.Point(18, 253);
            this.UpdateMemo.Name = "UpdateMemo";
            this.UpdateMemo.Size = new System.Drawing.Size(601, 19);
            this.UpdateMemo.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.label5.Location = new System.Drawing.Point(30, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(575, 12);
            this.label5.TabIndex = 1;
            this.label5.Text = "※ZIPの中身は[bin]フォルダなどを含んだ「アプリのルートフォルダの中身のみ」とし、ルートフォルダ自体は含めないでください。";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 53);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(335, 12);
            this.label4.TabIndex = 1;
            this.label4.Text = "ZIPファイルのパスを指定してください。(\"\"の入った状態でも大丈夫です)";
            // 
            // ZipFilePath
            // 
            this.ZipFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ZipFilePath.Location = new System.Drawing.Point(18, 87);
            this.ZipFilePath.Name = "ZipFilePath";
            this.ZipFilePath.Size = new System.Drawing.Size(560, 19);
            this.ZipFilePath.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.ViewNotify);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.NotifyHTML);
            this.tabPage2.Location = new System.Drawing.Point(4, 28);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(640, 443);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "メッセージHTML編集";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // ViewNotify
            // 
            this.ViewNotify.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ViewNotify.Location = new System.Drawing.Point(487, 7);
            this.ViewNotify.Name = "ViewNotify";
            this.ViewNotify.Size = new System.Drawing.Size(147, 27);
            this.ViewNotify.TabIndex = 2;
            this.ViewNotify.Text = "変更を適用して見る";
            this.ViewNotify.UseVisualStyleBackColor = true;
            this.ViewNotify.Click += new System.EventHandler(this.ViewNotify_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 11);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(199, 12);
            this.label6.TabIndex = 1;
            this.label6.Text = "アップロードするHTMLを編集してください。";
            // 
            // NotifyHTML
            // 
            this.NotifyHTML.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.NotifyHTML.Location = new System.Drawing.Point(6, 40);
            this.NotifyHTML.Multiline = true;
            this.NotifyHTML.Name = "NotifyHTML";
            this.NotifyHTML.Size = new System.Drawing.Size(628, 397);
            this.NotifyHTML.TabIndex = 0;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.NotyfyPageBrowser);
            this.tabPage3.Location = new System.Drawing.Point(4, 28);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(640, 443);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "現在のお知らせメッセージ";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // NotyfyPageBrowser
            // 
            this.NotyfyPageBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NotyfyPageBrowser.Location = new System.Drawing.Point(3, 3);
            this.NotyfyPageBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.NotyfyPageBrowser.Name = "NotyfyPageBrowser";
            this.NotyfyPageBrowser.Size = new System.Drawing.Size(634, 437);
            this.NotyfyPageBrowser.TabIndex = 0;
            // 
            // IndicatorLabel
            // 
            this.IndicatorLabel.Location = new System.Drawing.Point(18, 501);
            this.IndicatorLabel.Name = "IndicatorLabel";
            this.IndicatorLabel.Size = new System.Drawing.Size(407, 19);
            this.IndicatorLabel.TabIndex = 4;
            this.IndicatorLabel.Text = "...";
            this.IndicatorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.IndicatorLabel.Click += new System.EventHandler(this.IndicatorLabel_Click);
            // 
            // ShowHowCreateZip
            // 
            this.ShowHowCreateZip.AutoSize = true;
            this.ShowHowCreateZip.Location = new System.Drawing.Point(379, 53);
            this.ShowHowCreateZip.Name = "ShowHowCreateZip";
            this.ShowHowCreateZip.Size = new System.Drawing.Size(240, 12);
            this.ShowHowCreateZip.TabIndex = 4;
            this.ShowHowCreateZip.TabStop = true;
            this.ShowHowCreateZip.Text = "ZIPファイルの作成方法について(別ウインドウ表示)";
            this.ShowHowCreateZip.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ShowHowCreateZip_LinkClicked);
            // 
            // UploaderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(672, 541);
            this.Controls.Add(this.IndicatorLabel);
            this.Controls.Add(this.MyTabs);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.BeginUploadButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "UploaderForm";
            this.Text = "アップローダー";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.UploaderForm_Load);
            this.Shown += new System.EventHandler(this.UploaderForm_Shown);
            this.MyTabs.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox AppRootFolderPath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button BeginUploadButton;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.TabControl MyTabs;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.WebBrowser NotyfyPageBrowser;
        private System.Windows.Forms.TextBox NotifyHTML;
        private System.Windows.Forms.Label CurrentVersionLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox VersionNumber;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox UpdateMemo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox ZipFilePath;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button ViewNotify;
        private System.Windows.Forms.Label IndicatorLabel;
        private System.Windows.Forms.Label ApplicationIDLabel;
        private System.Windows.Forms.Button FolderBrowserButton;
        private System.Windows.Forms.LinkLabel ShowHowCreateZip;
    }
}
