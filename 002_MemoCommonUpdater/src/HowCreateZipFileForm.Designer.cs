namespace MemoCommonUpdater
{
    partial class HowCreateZipFileForm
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
            this.HowToText = new System.Windows.Forms.TextBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // HowToText
            // 
            this.HowToText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.HowToText.BackColor = System.Drawing.SystemColors.Window;
            this.HowToText.Location = new System.Drawing.Point(12, 12);
            this.HowToText.Multiline = true;
            this.HowToText.Name = "HowToText";
            this.HowToText.ReadOnly = true;
            this.HowToText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.HowToText.Size = new System.Drawing.Size(496, 265);
            this.HowToText.TabIndex = 0;
            this.HowToText.TabStop = false;
            this.HowToText.Text = "■ZIPファイルの作成方法\r\n" +
                "\r\n" +
                "1. 最新版の入っているアプリケーションのルートフォルダを開きます。\r\n" +
                "2. ルートフォルダの中身([bin]フォルダなど)をすべて選択します。\r\n" +
                "3. 選択したものをまとめてZIPファイルに圧縮します。\r\n" +
                "4. できたZIPファイルのパスを「最新版内容」タブで指定してください。\r\n" +
                "   (パスは\"\"の入った状態でも大丈夫です)\r\n" +
                "\r\n" +
                "※ZIPの中身は「アプリのルートフォルダの中身のみ」とし、ルートフォルダ自体は含めないでください。\r\n" +
                "\r\n" +
                "  正しい例：  update.zip\r\n" +
                "                ├ bin\r\n" +
                "                └ (ルートフォルダ内のその他のファイル)\r\n" +
                "\r\n" +
                "  誤った例：  update.zip\r\n" +
                "                └ (ルートフォルダ)\r\n" +
                "                      └ bin";
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.Location = new System.Drawing.Point(404, 287);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(104, 36);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "閉じる";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // HowCreateZipFileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 335);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.HowToText);
            this.Name = "HowCreateZipFileForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ZIPファイルの作成方法";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox HowToText;
        private System.Windows.Forms.Button CloseButton;
    }
}
