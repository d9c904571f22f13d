/*
 * Wraps one road image. Its OpenCV Mat is created lazily from a kept factory (a file read, a blank
 * float matrix or any delegate), and Unload drops it so the next read of Source runs the factory
 * again. Display and metadata caches (a WriteableBitmap, a BitmapFrame backed by an in-memory copy
 * of the file, the date taken and an estimated memory size) are filled on first access and cleared
 * by Dispose, UnloadBitmapFrame or DateTaken. The memory size comes either from opening the file
 * with System.Drawing or in bulk from the Windows shell through SetMemorySize, which marks each
 * image it sizes.
 */
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using Drawing = System.Drawing;

namespace Teldalia.TrafficLane.Checker.Model
{
    /// <summary>
    /// Only FilePath, ContourPoints, RoadGammaAverage and IsSizeSetByShell32 are serialized; every
    /// cache field is NonSerialized and comes back null or zero after deserialization, and the Mat
    /// is then read from FilePath again.
    /// </summary>
    [Serializable]
    public class TrafficLaneImage : IDisposable
    {
        /// <summary>
        /// With the extra factor of three in ImageMemorySize this gives nine bytes per pixel, the
        /// same factor SetMemorySize uses, so both sources of the size agree.
        /// </summary>
        private const long bytePerPixcel = 3L;

        /// <summary>
        /// Kept so that Unload can rebuild the lazy source after disposing it; an argument to
        /// Unload replaces it for later reloads.
        /// </summary>
        [NonSerialized]
        private Func<Mat> sourceReloadFactory;

        /// <summary>
        /// Replaced on every Unload, so the Mat behind it is read or built only on the first Source
        /// access after that.
        /// </summary>
        [NonSerialized]
        private Lazy<Mat> source;

        [NonSerialized]
        private WriteableBitmap writeableBitmap;

        /// <summary>
        /// Zero means not yet known, so the getter computes it again.
        /// </summary>
        [NonSerialized]
        private long imageMemorySize;

        [NonSerialized]
        private BitmapFrame bitmapFrame;

        /// <summary>
        /// Holds the whole file in memory and backs bitmapFrame; it is disposed whenever the frame
        /// is dropped.
        /// </summary>
        [NonSerialized]
        private MemoryStream memoryBmpFrame;

        /// <summary>
        /// 画像の撮影日
        /// </summary>
        [NonSerialized]
        private DateTime? myDateTaken;

        /// <summary>
        /// A Lazy runs its factory at most once, so Unload wraps the same factory in a new Lazy to
        /// run it again.
        /// </summary>
        public TrafficLaneImage(Func<Mat> factory)
        {
            this.sourceReloadFactory = factory;
            this.source = new Lazy<Mat>(factory);
        }

        /// <summary>
        /// フォルダ参照や復元のコンストラクタとなります
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="isCreatingBitmapFrame"></param>
        public TrafficLaneImage(string filePath, bool isCreatingBitmapFrame = false) : this(() => new Mat(filePath, ImreadModes.Color))
        {
            // BitmapFrame, DateTaken and ImageMemorySize read this path directly rather than going
            // through Source.
            this.FilePath = filePath;
        }

        /// <summary>
        /// Mat takes rows before columns, so height comes first; the matrix has a single 32-bit
        /// float channel.
        /// </summary>
        public TrafficLaneImage(int width, int height) : this(() => new Mat(height, width, MatType.CV_32FC1))
        {
        }

        /// <summary>
        /// Deserialization runs no constructor and leaves NonSerialized fields empty, so the loader
        /// is rebuilt here from the restored FilePath; any problem with the file shows only when
        /// Source is first read.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            this.sourceReloadFactory = () => new Mat(this.FilePath, ImreadModes.Color);
            this.source = new Lazy<Mat>(this.sourceReloadFactory);
        }

        /// <summary>
        /// オリジナル画像 初めて参照されるときにLazic実験が発火します
        /// </summary>
        /// <remarks>Factoryメソッドは呼び出し時に実行されます。変換値はValueにキャッシュされてValueプロパティを呼び出した値を渡します</remarks>
        public Mat Source
        {
            get => this.source.Value;
            set
            {
                // Assigning disposes the current Mat and bitmap; the new value is read until the
                // next Unload, which disposes it and reloads through the kept factory.
                this.Unload();
                this.source = new Lazy<Mat>(() => value);
            }
        }

        /// <summary>
        /// 画像のファイルパス
        /// </summary>
        public string FilePath
        {
            get;
            set;
        }

        /// <summary>
        /// アルゴリズム検査の後に補足取ったときの外周ポイント
        /// </summary>
        public IReadOnlyCollection<CompatiblePoint> ContourPoints
        {
            get;
            set;
        }

        /// <summary>
        /// 評価を行った際に算出されたガンマの平均値
        /// </summary>
        public double RoadGammaAverage
        {
            get;
            set;
        }

        /// <summary>
        /// 画像ファイル名
        /// </summary>
        public virtual string FileName
        {
            get
            {
                return Path.GetFileName(this.FilePath);
            }
        }

        /// <summary>
        /// 描写用Bitmap 初めて参照されるときに生成処理が走ります
        /// </summary>
        /// <remarks>参照タイミングでキャッシュが行われます</remarks>
        public WriteableBitmap WriteableBitmap
        {
            get
            {
                if (this.writeableBitmap == null)
                {
                    try
                    {
                        // On success the bitmap is cached, and later reads return it without
                        // touching Source.
                        this.writeableBitmap = this.Source?.ToWriteableBitmap();
                    }
                    catch (Exception)
                    {
                        // A failed conversion disposes the Mat and resets the lazy source; the
                        // field stays null, so this read returns null and the next one tries
                        // again.
                        this.Unload();
                    }
                }


                return this.writeableBitmap;
            }
        }

        /// <summary>
        /// 画像のメモリサイズ
        /// </summary>
        public long ImageMemorySize
        {
            get
            {
                // Zero, whether unset, from a missing file or from a failed read, never counts as
                // cached.
                if (this.imageMemorySize > 0)
                {
                    return this.imageMemorySize;
                }

                long memorySize = 0;

                if (!File.Exists(FilePath))
                {
                    return memorySize;
                }

                try
                {
                    // ファイルストリームの作成
                    using (var fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                    {
                        System.Drawing.Image img = Drawing.Image.FromStream(fs);
                        var width = img.Width;
                        var height = img.Height;
                        img.Dispose();

                        // Example: a 640 by 480 file gives 640 * 480 * 3 * 3 = 2,764,800.
                        memorySize = width * height * bytePerPixcel * 3;
                    }
                }
                catch (Exception)
                {
                }

                this.imageMemorySize = memorySize;
                return memorySize;
            }
            set
            {
                // SetMemorySize writes here; once a positive value is set, the getter no longer
                // opens the file.
                this.imageMemorySize = value;
            }
        }

        public bool IsSizeSetByShell32
        {
            get;
            set;
        }

        public BitmapFrame BitmapFrame
        {
            get
            {
                if (this.bitmapFrame == null)
                {
                    // A null result is not cached, so each read retries; a frame that was built
                    // stays until DateTaken, Dispose or UnloadBitmapFrame drops it.
                    this.bitmapFrame = this.CreateBitmapFrame(this.FilePath);
                }

                return this.bitmapFrame;
            }
        }

        /// <summary>
        /// 撮影日
        /// </summary>
        public DateTime? DateTaken
        {
            get
            {
                if (this.myDateTaken == null)
                {
                    // Without a frame, or with metadata of another type, the date stays null, so
                    // every later read loads the frame again.
                    if (this.BitmapFrame != null && this.BitmapFrame.Metadata is BitmapMetadata)
                    {
                        // BitmapMetadata gives the date as a string; a missing or unparseable
                        // value falls back to the file's creation time, or null if the file is
                        // gone.
                        if (DateTime.TryParse((this.BitmapFrame.Metadata as BitmapMetadata)?.DateTaken, out DateTime dateTaken))
                        {
                            this.myDateTaken = dateTaken;
                        }
                        else
                        {
                            this.myDateTaken = File.Exists(this.FilePath)
                                                ? (DateTime?)File.GetCreationTime(this.FilePath)
                                                : null;
                        }
                    }

                    // 使用が完了したのでMemoryStreamは削除
                    if (this.memoryBmpFrame != null)
                    {
                        this.memoryBmpFrame.Dispose();
                        this.memoryBmpFrame = null;
                    }

                    // The frame was loaded only to read the date, so it is dropped here; its next
                    // read rebuilds it from the file.
                    this.bitmapFrame = null;

                    try
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }
                    catch
                    {
                        // 開放処理が失敗したとしても致命的ではないため握りつぶす
                    }
                }

                return this.myDateTaken;
            }
        }

        /// <summary>
        /// ハードディスクから参照するパフォーマンスを損なった際のミチゲーションメソッドで、引数に与えた<paramref name="images"/>の画像ファイルのサイズを初期化します
        /// </summary>
        public static void SetMemorySize(IEnumerable<TrafficLaneImage> images)
        {
            dynamic shell32 = null;
            try
            {
                // The Windows shell is created once for the whole batch and called late-bound
                // through dynamic; images it has already sized are skipped.
                shell32 = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
                dynamic folder;
                dynamic file;
                string detail;
                string[] dimension = new string[] { " " };
                string widthString;
                foreach (var image in images)
                {
                    if (!image.IsSizeSetByShell32)
                    {
                        // Shell32参照用の処理を開始
                        var fullPath = image.FilePath;

                        folder = shell32.NameSpace(Path.GetDirectoryName(fullPath));
                        file = folder.ParseName(Path.GetFileName(fullPath));
                        // Detail column 31 is read as text and parsed below; an empty value ends
                        // the loop for every image not yet reached.
                        detail = folder.GetDetailsOf(file, 31);
                        var newWidth = 0;
                        var newHeight = 0;
                        if (detail.Trim() != string.Empty)
                        {
                            // Example: "640 x 480" splits on spaces into three parts; the digits
                            // of the first and third give 640 and 480, so the size becomes 640 *
                            // 480 * 9 = 2,764,800, which matches what ImageMemorySize computes
                            // from the file.
                            var values = detail.Split(dimension, StringSplitOptions.None);
                            widthString = GetNumberString(values[0]);
                            var heightString = GetNumberString(values[2]);
                            // Fewer than three parts, or a part with no digits, makes this throw,
                            // and the empty catch then ends sizing for every remaining image.
                            newWidth = int.Parse(widthString);
                            newHeight = int.Parse(heightString);
                            image.ImageMemorySize = newWidth * newHeight * 9;
                            image.IsSizeSetByShell32 = true;
                        }
                        else
                        {
                            // シェルが空の状態なので処理を抜ける
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (shell32 != null)
                {
                    // Runs even when the loop stopped early or threw.
                    Marshal.ReleaseComObject(shell32);
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(false);
        }

        public void Dispose(bool isForced)
        {
            // When forced, Source is read even if it was never created, which runs the factory
            // before the Mat is disposed.
            if (isForced || this.source.IsValueCreated)
            {
                // The lazy source is not replaced here, so until Unload a later read of Source
                // returns the disposed Mat.
                this.Source?.Dispose();
            }

            if (isForced || this.writeableBitmap != null)
            {
                // The bitmap is only dereferenced; the next read of WriteableBitmap rebuilds it
                // from Source.
                this.writeableBitmap = null;
            }

            // ビットマップが正しく生成されているならメモリも削除
            if (this.memoryBmpFrame != null)
            {
                this.memoryBmpFrame.Dispose();
                this.memoryBmpFrame = null;
            }

            this.bitmapFrame = null;
        }

        public void UnloadBitmapFrame()
        {
            if (this.memoryBmpFrame != null)
            {
                this.memoryBmpFrame.Dispose();
                this.memoryBmpFrame = null;
            }

            this.bitmapFrame = null;
        }

        /// <summary>
        /// 画像<see cref="Source"/>を破棄し次回の参照でファイルを読み直します
        /// </summary>
        /// <param name="reloadFactory">再読込の継承 与えなければ一番最初に得たインスタンスメソッドを継承します</param>
        public void Unload(Func<Mat> reloadFactory = null)
        {
            // Dispose runs before the factory is swapped, so the old Mat is released whichever
            // factory follows.
            this.Dispose();

            if (reloadFactory != null)
            {
                this.sourceReloadFactory = reloadFactory;
            }

            // The reload waits until Source is next read.
            this.source = new Lazy<Mat>(this.sourceReloadFactory);
        }

        /// <summary>
        /// Keeps only the ASCII digits 0 to 9, in order, and drops everything else, so "1,920"
        /// becomes "1920" and a string with no digits becomes empty.
        /// </summary>
        private static string GetNumberString(string value)
        {
            var numberValue = new System.Text.StringBuilder();
            foreach (var ch in value)
            {
                switch (ch)
                {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        break;
                    default:
                        continue;
                }

                numberValue.Append(ch);
            }

            return numberValue.ToString();
        }

        private BitmapFrame CreateBitmapFrame(string filePath)
        {
            // Any earlier stream is released first, so only one copy of the file is held.
            if (this.memoryBmpFrame != null)
            {
                this.memoryBmpFrame.Dispose();
                this.memoryBmpFrame = null;
            }

            if (File.Exists(filePath))
            {
                // 変なタイミングで例外が走る問題が発生するので暫定対応 対象としてOutOfMemoryException メソッド直接なので
                for (int count = 0; count < 10; count++)
                {
                    try
                    {
                        // A successful read breaks out at once, so the field is still null
                        // whenever a catch below runs: an OutOfMemoryException returns null, and
                        // other errors retry after 100 ms, for up to ten reads.
                        this.memoryBmpFrame = new MemoryStream(File.ReadAllBytes(filePath));
                    }
                    catch (OutOfMemoryException)
                    {
                        //一回目が設定なしならNullぽ
                        if (this.memoryBmpFrame == null)
                        {
                            return null;
                        }

                        continue;
                    }
                    catch (Exception)
                    {
                        System.Threading.Thread.Sleep(100);
                        continue;
                    }

                    break;
                }

                try
                {
                    // Ten failed reads leave the stream null, and then no frame is made.
                    if (this.memoryBmpFrame == null)
                    {
                        return null;
                    }

                    // The stream stays open in the field rather than being disposed here.
                    return BitmapFrame.Create(this.memoryBmpFrame);
                }
                catch
                {
                    System.Threading.Thread.Sleep(10);
                    // The retry reads the stream from its start again; a second failure here is
                    // not caught and propagates to the caller.
                    this.memoryBmpFrame.Position = 0;
                    return BitmapFrame.Create(this.memoryBmpFrame);
                }
            }
            else
            {
                return null;
            }
        }
    }
}
