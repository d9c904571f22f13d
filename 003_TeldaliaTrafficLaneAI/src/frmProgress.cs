/*
 * Shows the state of a long AI job kept in the static PrgInfo, which the worker writes and this
 * form reads on every 200 ms timer tick. The form closes itself only after it has seen IsWorking
 * true and then false, so a job that has not started yet does not close it at once. Cancel only
 * sets a flag for the worker. The window position is kept in PrgInfo for the next instance.
 */
using System;
using System.Windows.Forms;


namespace Teldalia.TrafficLane.AI
{
    // 長いAI処理の進行状況画面
    public partial class frmProgress : Form
    {
        /// <summary>
        /// 進行状況（処理側が書き込み、この画面がタイマーで表示する）
        /// </summary>
        public static ProgressInfo PrgInfo = new ProgressInfo();

        private Boolean _IsStarted = false;         // 処理中になったのを見たか

        public frmProgress()
        {
            InitializeComponent();

            // (-1, -1) は未設定：前回閉じた位置に出す
            if (PrgInfo.FormPosition.X != -1 || PrgInfo.FormPosition.Y != -1)
            {
                StartPosition = FormStartPosition.Manual;
                Location = PrgInfo.FormPosition;
            }
        }

        private void frmProgress_Load(object sender, EventArgs e)
        {
            showProgress();
            timerProgress.Start();
        }

        private void timerProgress_Tick(object sender, EventArgs e)
        {
            showProgress();

            // 処理が終わったら閉じる
            if (PrgInfo.IsWorking)
            {
                _IsStarted = true;
            }
            else if (_IsStarted)
            {
                timerProgress.Stop();
                Close();
            }
        }

        private void showProgress()
        {
            lblStepMessage.Text = PrgInfo.StepMessage;
            // A Step1000 of 1200 is clamped to 1000 here, because an out-of-range Value would make
            // the ProgressBar throw.
            prgStep.Value = Math.Max(0, Math.Min(prgStep.Maximum, PrgInfo.Step1000));
            lblMessage.Text = PrgInfo.Message;
            lblCount.Text = String.Format("成功：{0}件　エラー：{1}件", PrgInfo.Count_Success, PrgInfo.Count_Error);
            lblTime.Text = "経過時間：" + PrgInfo.StWatch.Elapsed.ToString(@"hh\:mm\:ss");
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            PrgInfo.IsCancelled = true;
            btnCancel.Enabled = false;
        }

        private void frmProgress_FormClosed(object sender, FormClosedEventArgs e)
        {
            timerProgress.Stop();
            PrgInfo.FormPosition = Location;
        }
    }
}
