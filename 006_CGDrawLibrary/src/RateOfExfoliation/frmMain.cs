using System;
using System.Drawing;
using System.Windows.Forms;
using BitmapRateCulcLibrary;
using CGDrawLibrary;
using Teldalia.TrafficLane.RateOfExfoliation;

namespace RateOfExfoliation {
    public partial class frmMain : Form {
        /// <summary>
        /// 読み込んだ道路写真
        /// </summary>
        private Bitmap _Bmp = null;

        public frmMain() {
            InitializeComponent();
        }

        private void btnOpen_Click(object sender, EventArgs e) {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK) {
                LoadImage(openFileDialog1.FileName);
            }
        }

        private void btnRun_Click(object sender, EventArgs e) {
            RunCulc();
        }

        /// <summary>
        /// 画像ファイルを読み込んで表示します。
        /// </summary>
        /// <param name="path"></param>
        public void LoadImage(string path) {
            // A copy is kept so that the file is not locked while the window is open.
            using (Image img = Image.FromFile(path)) {
                _Bmp = new Bitmap(img);
            }
            picImage.Image = _Bmp;
            picResult.Image = null;
            lblResult.Text = "";
        }

        /// <summary>
        /// 区画線を検出し、剥離率を求めて表示します。
        /// </summary>
        public void RunCulc() {
            if (_Bmp == null) {
                return;
            }

            IdentifyingColorModes mode = rdoYellow.Checked ? IdentifyingColorModes.Yellow : IdentifyingColorModes.White;

            Bitmap resBmp;
            Bitmap resBmp2;
            Point[] resPoints;
            LineD[] resLines;

            // The angle 0, delta 40 and minimum width 20 are those the client's check uses
            // for a line of no particular side.
            bool res = TrafficIdentifying.GetLineBitmapInfo(_Bmp, mode, 0, 40, 20,
                out resBmp, out resBmp2, out resPoints, out resLines);

            if (!res) {
                picImage.Image = _Bmp;
                picResult.Image = null;
                lblResult.Text = "区画線が見つかりませんでした。";
                return;
            }

            // The edges and the marking polygon are drawn on a copy of the photo.
            Bitmap bmpLine = new Bitmap(_Bmp);
            using (Graphics g = Graphics.FromImage(bmpLine))
            using (Pen penPoly = new Pen(Color.Lime, 2))
            using (Pen penLine = new Pen(Color.Red, 2)) {
                if (resPoints.Length > 1) {
                    g.DrawPolygon(penPoly, resPoints);
                }
                foreach (LineD line in resLines) {
                    g.DrawLine(penLine,
                        (float)line.P1.X, (float)line.P1.Y, (float)line.P2.X, (float)line.P2.Y);
                }
            }
            picImage.Image = bmpLine;

            RateCulc culc = new RateCulc();
            culc.IsYellow = (mode == IdentifyingColorModes.Yellow);
            double rate = culc.CulcRateOfExfoliation(resBmp, resBmp2, resPoints);

            // RateCulc disposes its bitmap with itself, so the window shows a copy.
            picResult.Image = new Bitmap(culc.Bmp);
            culc.Dispose();

            lblResult.Text = string.Format("剥離率：{0:0.0} %", rate * 100);
        }
    }
}
