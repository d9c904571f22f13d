using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The forms share Mono's one X connection and Batch's static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Teldalia.TrafficLane.Batch.Tests
{
    /// <summary>
    /// A folder tree like a survey's: photo folders, a "… 診断結果" folder holding result.csv, an AI folder and an
    /// empty folder, under a temporary root.
    /// </summary>
    public sealed class FolderFixture : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "batch-" + Guid.NewGuid().ToString("N"));

        public FolderFixture()
        {
            Photo(Path.Combine(Root, "路線1", "R1", "001.jpg"));
            Photo(Path.Combine(Root, "路線1", "R1", "002.jpg"));
            File.WriteAllText(Path.Combine(Dir(Path.Combine(Root, "路線1", "R1", "R1 診断結果")), "result.csv"), "No\n");
            Photo(Path.Combine(Root, "路線1", "R2", "001.png"));
            Photo(Path.Combine(Root, "R3", "001.bmp"));
            Photo(Path.Combine(Root, "AI", "001.jpg"));
            Dir(Path.Combine(Root, "空"));
        }

        public static string Dir(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Photo(string path)
        {
            Dir(Path.GetDirectoryName(path));
            using (var bmp = new Bitmap(8, 8))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.DimGray);
                    g.DrawLine(Pens.White, 2, 0, 2, 7);
                }
                string ext = Path.GetExtension(path).ToLowerInvariant();
                bmp.Save(path, ext == ".png" ? ImageFormat.Png : ext == ".bmp" ? ImageFormat.Bmp : ImageFormat.Jpeg);
            }
        }

        /// <summary>Runs the message loop for a while, so form timers tick.</summary>
        public static void Pump(int milliseconds)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
