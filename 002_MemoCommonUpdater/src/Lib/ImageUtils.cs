/*
 * Loads, resizes, rotates and saves photos with System.Drawing while carrying their Exif property
 * items along. Constructors such as new Bitmap(image) copy pixels but not property items. For that
 * reason GetBitmap, GetResizedBitmap, ChangeImageSize and CopyResizeExifJpeg copy the items back
 * through copyExifData, taking them from a second load of the file or from the source bitmap. Most
 * methods swallow errors and return null, false or an empty string. SaveJpegFile, SaveWithExif and
 * SaveRotatePhoto instead show the exception text in a message box.
 */
using System;
using System.Text;

using System.Data;
using System.IO;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Collections;     // ArrayList利用のため


namespace MemoCommonUpdater.Lib
{
    internal static class ImageUtils
    {
        /// <summary>
        /// Returns null when the file cannot be opened or is not an image; the file stream is
        /// closed by the using block before the caller gets the image.
        /// </summary>
        internal static Image CreateImage(string filePath)
        {
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The image needs its stream for its whole life: it is read from a copy in memory.
                    MemoryStream ms = new MemoryStream();
                    fs.CopyTo(ms);
                    Image outimage = Image.FromStream(ms);
                    fs.Close();
                    return outimage;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a bitmap detached from the file that still carries the file's property items, or
        /// null on any exception.
        /// </summary>
        internal static Bitmap GetBitmap(string filePath)
        {
            try
            {
                // 元のBitmap
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The result is built in three steps: a bitmap read from the open stream, a
                    // copy of it that no longer needs the stream, and a second load by path whose
                    // items go onto the copy. If GetBitmapStd returns null, copyExifData throws
                    // and the catch returns null.
                    Bitmap bmpOrg = new Bitmap(fs);
                    // 回転用に2回取得
                    Bitmap bmpRet = new Bitmap(bmpOrg);
                    // ファイル指定で読込
                    Bitmap bmpFromFile = GetBitmapStd(filePath);
                    // Exif情報セット用
                    copyExifData(ref bmpFromFile, ref bmpRet);

                    fs.Close();

                    // 閉じる
                    if (bmpOrg != null)
                    {
                        bmpOrg.Dispose();
                        bmpOrg = null;
                    }
                    if (bmpFromFile != null)
                    {
                        bmpFromFile.Dispose();
                        bmpFromFile = null;
                    }

                    return bmpRet;
                }
            }
            catch
            {
                return null;
            }
        }

        internal static Bitmap GetResizedBitmap(string filePath, int width)
        {
            // Whitespace-only paths return null before any file access.
            if (filePath.Trim().Length == 0)
            {
                return null;
            }

            try
            {
                // 元のBitmap
                Bitmap bmpOrg = GetBitmap(filePath);

                // If GetBitmap returned null, reading Width throws and the catch returns null.
                int ow = bmpOrg.Width;
                int oh = bmpOrg.Height;


                // 幅より大きくないのでリサイズ不要
                if (width >= ow)
                {
                    // A requested width at or above the original returns the loaded bitmap
                    // unscaled, so this method only shrinks.
                    return bmpOrg;
                }

                // 幅を指定した幅、高さを変更量に比例したものにする。
                decimal scale = (decimal)width / ow;
                // Height is scaled by the same factor and truncated: 4000x3000 to width 800 gives
                // 600, and 1000x750 to width 333 gives 249.75, stored as 249. The scaled copy has
                // no items, so they are copied from bmpOrg next.
                int height = (int)(oh * scale);

                // リサイズしたBitmapの作成
                Bitmap bmpRet = new Bitmap(bmpOrg, width, height);
                // Exif情報セット用
                copyExifData(ref bmpOrg, ref bmpRet);


                if (bmpOrg != null)
                {
                    bmpOrg.Dispose();
                }
                bmpOrg = null;

                return bmpRet;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A bitmap built from a path keeps the file open until it is disposed; the callers in this
        /// class use it briefly to read property items and then dispose it. A missing file or a
        /// load failure gives null.
        /// </summary>
        internal static Bitmap GetBitmapStd(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    return new Bitmap(filePath);
                }
                else {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        internal static void SetRotation(ref Bitmap bmp)
        {
            // Looks for the item with id 0x112 and reads its first two bytes as an
            // ExifOrientation. Only the first matching item is handled, and a bitmap without one
            // is left as it is.
            for (int i = 0; i < bmp.PropertyItems.Length; i++)
            {
                PropertyItem item = bmp.PropertyItems[i];

                if (item.Id == 0x112)
                {
                    if (item != null)
                    {
                        RotateFlipType type = RotateFlipType.RotateNoneFlipNone;

                        // Each orientation maps to the RotateFlip that makes the pixels upright;
                        // for example, RightTop (6) becomes a 90° clockwise turn. Values outside 1
                        // to 8 keep the no-rotation default.
                        switch ((ExifOrientation)BitConverter.ToUInt16(item.Value, 0))
                        {
                            case ExifOrientation.TopLeft:
                                break;

                            case ExifOrientation.TopRight:
                                type = RotateFlipType.RotateNoneFlipX;
                                break;

                            case ExifOrientation.BottomRight:
                                type = RotateFlipType.Rotate180FlipNone;
                                break;

                            case ExifOrientation.BottomLeft:
                                type = RotateFlipType.Rotate180FlipX;
                                break;

                            case ExifOrientation.LeftTop:
                                type = RotateFlipType.Rotate90FlipX;
                                break;

                            case ExifOrientation.RightTop:
                                type = RotateFlipType.Rotate90FlipNone;
                                break;

                            case ExifOrientation.RightBottom:
                                type = RotateFlipType.Rotate270FlipX;
                                break;

                            case ExifOrientation.LeftBottom:
                                type = RotateFlipType.Rotate270FlipNone;
                                break;
                        }
                        bmp.RotateFlip(type);
                        // After the pixels are turned, the stored orientation is reset to TopLeft,
                        // so a viewer that honours it does not turn the image a second time. The
                        // changed item takes effect only when written back with SetPropertyItem.
                        item.Value = BitConverter.GetBytes((ushort)ExifOrientation.TopLeft);
                        bmp.SetPropertyItem(item);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Rewrites only the orientation item and leaves the pixels alone: 90 becomes RightTop, 180
        /// BottomRight and 270 LeftBottom, while 0 or any other angle becomes TopLeft. A null
        /// bitmap or one without the item is left unchanged.
        /// </summary>
        internal static void SetExifRotation(ref Bitmap bmp, int angle)
        {
            if (bmp == null)
            {
                return;
            }

            for (int i = 0; i < bmp.PropertyItems.Length; i++)
            {
                PropertyItem item = bmp.PropertyItems[i];

                if (item.Id == 0x112)
                {
                    if (item != null)
                    {
                        ExifOrientation exifAngle = ExifOrientation.TopLeft;

                        if (angle == 0) {
                            exifAngle = ExifOrientation.TopLeft;
                        }
                        else if (angle == 90) {
                            exifAngle = ExifOrientation.RightTop;
                        }
                        else if (angle == 180) {
                            exifAngle = ExifOrientation.BottomRight;
                        }
                        else if (angle == 270) {
                            exifAngle = ExifOrientation.LeftBottom;
                        }

                        item.Value = BitConverter.GetBytes((ushort)exifAngle);
                        bmp.SetPropertyItem(item);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a new bitmap turned 90° clockwise; the bitmap passed in is not changed.
        /// </summary>
        internal static Bitmap RotateBitmap(Bitmap bmp)
        {
            Bitmap bmpBuf = GetBitmapClone(bmp);

            bmpBuf.RotateFlip(RotateFlipType.Rotate90FlipNone);

            return bmpBuf;

        }

        /// <summary>
        /// Writes a copy of bmp as JPEG whatever the extension of filePath, and the using block
        /// disposes the copy afterwards.
        /// </summary>
        internal static void SaveJpegFile(Bitmap bmp, string filePath)
        {
            try
            {
                using (Bitmap bmpBackup = GetBitmapClone(bmp))
                {
                    if (bmpBackup != null)
                    {
                        bmpBackup.Save(filePath, ImageFormat.Jpeg);
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            
        }

        /// <summary>
        /// Saves bmp as JPEG next to photoPath under a free backup name and returns that full path.
        /// It returns an empty string when no name is free or when saving fails.
        /// </summary>
        internal static string SaveWithExif(ref Bitmap bmp, string photoPath)
        {

            try
            {
                string photoDir = PathUtils.CompletePath(Path.GetDirectoryName(photoPath));

                string fileName = Path.GetFileNameWithoutExtension(photoPath);
                string fileExt = Path.GetExtension(photoPath);

                string newFileName = fileName + "_tempbk" + fileExt;

                // For photo.jpg it tries photo_tempbk.jpg, then photo_tempbk2.jpg through
                // photo_tempbk100.jpg. When all of them exist, i reaches 101 and the method gives
                // up. The directory from PathUtils.CompletePath is joined to the name by plain
                // concatenation.
                if(File.Exists(photoDir + newFileName))
                {
                    int i = 2;
                    while(File.Exists(photoDir + fileName + "_tempbk" + i.ToString() + fileExt))
                    {
                        i++;
                        if (i > 100)
                        {
                            return string.Empty;
                        }
                    }
                    newFileName = fileName + "_tempbk" + i.ToString() + fileExt;
                }


              
                bmp.Save(photoDir + newFileName, ImageFormat.Jpeg);

                return photoDir + newFileName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return string.Empty;
            }



        }

        /// <summary>
        /// Rotates a photo file in place and keeps the untouched original under a backup name. It
        /// returns false when no backup name is free or on any exception.
        /// </summary>
        internal static bool SaveRotatePhoto(string photoPath, int rotateAngle, bool deleteBackupFile)
        {
            try
            {
                // GetBitmap returns a copy with the Exif items that does not hold the file, so the
                // original can be moved aside below.
                Bitmap bmp = GetBitmap(photoPath);

                PropertyItem[] items = bmp.PropertyItems;

                // Angles are clockwise; any value other than 0, 90, 180 or 270 saves the image
                // unturned.
                if (rotateAngle == 0)
                {
                    bmp.RotateFlip(RotateFlipType.RotateNoneFlipNone);
                }
                else if (rotateAngle == 90)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                else if (rotateAngle == 180)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }
                else if (rotateAngle == 270)
                {
                    bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }

                // Backup names follow the same _tempbk scheme and limit of 100 as SaveWithExif.
                string photoDir = PathUtils.CompletePath(Path.GetDirectoryName(photoPath));

                string fileName = Path.GetFileNameWithoutExtension(photoPath);
                string fileExt = Path.GetExtension(photoPath);

                string newFileName = fileName + "_tempbk" + fileExt;

                if(File.Exists(photoDir + newFileName))
                {
                    int i = 2;
                    while (File.Exists(photoDir + fileName + "_tempbk" + i.ToString() + fileExt))
                    {
                        i++;
                        if (i > 100)
                        {
                            return false;
                        }
                    }
                    newFileName = fileName + "_tempbk" + i.ToString() + fileExt;
                }

                // The original is moved aside before the save so its path is free for the new
                // file. If the save then fails, the original remains only under the backup name.
                File.Move(photoPath, photoDir + newFileName);

                // Saved as JPEG whatever the original extension.
                bmp.Save(photoPath, ImageFormat.Jpeg);
                bmp.Dispose();
                bmp = null;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }

        }



        /// <summary>
        /// Returns null if the copy cannot be made; the copy holds pixels only.
        /// </summary>
        internal static Bitmap GetBitmapClone(Bitmap bmp)
        {
            try
            {
                return new Bitmap(bmp);
            }
            catch
            {
                return null;
            }
        }

        internal static Bitmap GetBitmap(Image image)
        {
            try
            {
                return new Bitmap(image);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fits img inside sz while keeping its aspect ratio, scaling up as well as down, and
        /// returns the fitted size with the factor in mag. A null image returns sz itself with mag
        /// 1.
        /// </summary>
        internal static Size GetViewImageSize(Image img, Size sz, out double mag)
        {
            float widthFit = sz.Width;
            float heightFit = sz.Height;

            if (img == null)
            {
                mag = 1.0d;
                return new Size((int)widthFit, (int)heightFit);
            }
            else
            {
                Size imgSize = img.Size;
                float widthScale = widthFit / imgSize.Width;
                float heightScale = heightFit / imgSize.Height;

                float magnify = widthScale;
                // For example, 400x300 in 200x200 has widthScale 0.5, and 300×0.5 = 150 fits,
                // giving 200x150. For 300x800, widthScale would make it 533 high, so heightScale
                // 0.25 gives 75x200.
                if (imgSize.Height * widthScale > heightFit)
                {
                    magnify = heightScale;
                }
                mag = magnify;

                widthFit = imgSize.Width * magnify;
                heightFit = imgSize.Height * magnify;
                return new Size((int)widthFit, (int)heightFit);

            }
        }

        /// <summary>
        /// Unlike GetResizedBitmap, this always redraws at the given width, enlarging too, using
        /// bicubic interpolation. Height follows the same ratio and is truncated.
        /// </summary>
        internal static Bitmap ChangeImageSize(Bitmap bmp, int width)
        {
            decimal scale = 100;

            int orgWidth = bmp.Width;           //  元画像の幅
            int orgHeight = bmp.Height;         //  元画像の高さ

            scale = (decimal)width / orgWidth;

            int height = (int)(orgHeight * scale);

            Bitmap mail_bmp = new Bitmap(width, height);

            Graphics graphic = Graphics.FromImage(mail_bmp);
            graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            graphic.DrawImage(bmp, 0, 0, width, height);
            graphic.Dispose();

            // The Graphics is disposed first; the items of bmp then go onto the new bitmap, which
            // would otherwise carry none.
            copyExifData(ref bmp, ref mail_bmp);

            return mail_bmp;

        }

        /// <summary>
        /// Every property item of srcBmp, including orientation, is copied onto dstBmp and replaces any
        /// item with the same id.
        /// </summary>
        private static void copyExifData(ref Bitmap srcBmp, ref Bitmap dstBmp)
        {
            for (int i = 0; i < srcBmp.PropertyItems.Length; i++)
            {
                PropertyItem item = srcBmp.PropertyItems[i];

                if (item != null)
                {
                    dstBmp.SetPropertyItem(item);
                }
            }
        }

        /// <summary>
        /// An existing destination is deleted after the user agrees, or without asking when
        /// forceRewrite is set. Declining returns false and leaves the existing file in place.
        /// </summary>
        internal static bool CopyResizeExifJpeg(string orgImagePath, string dstImagePath, int resizeWidth, bool forceRewrite)
        {

            try
            {
                if (File.Exists(dstImagePath))
                {
                    bool ret = true;
                    if (!forceRewrite)
                    {
                        ret = MessageBox.Show("コピー先に同じファイル名の画像があります。上書きしますか？", "上書き確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question
                            ) == DialogResult.Yes ? true : false;
                    }

                    if (ret)
                    {
                        File.Delete(dstImagePath);
                    }
                    else {
                        return false;
                    }
                }


                Bitmap bmpResized = null;

                bmpResized = GetResizedBitmap(orgImagePath, resizeWidth);

                // GetResizedBitmap already carries the items, but this further copy drops them, so
                // they are taken again from a fresh load of the original file.
                Bitmap resizedBmp = new Bitmap(bmpResized);

                Bitmap bmpOrgTmp = GetBitmapStd(orgImagePath);

                copyExifData(ref bmpOrgTmp, ref resizedBmp);

                // The destination is always written as JPEG; every intermediate bitmap is disposed
                // before true is returned.
                resizedBmp.Save(dstImagePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                resizedBmp.Dispose();

                resizedBmp = null;


                if (bmpResized != null)
                {
                    bmpResized.Dispose();
                    bmpResized = null;
                }


                if (bmpOrgTmp != null)
                {
                    bmpOrgTmp.Dispose();
                    bmpOrgTmp = null;
                }
                
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Parses an HTML colour string such as #FF0000 or a named colour. When
        /// ColorTranslator.FromHtml throws, foreground colours fall back to black and all others to
        /// white. This overload counts as a background colour and falls back to white.
        /// </summary>
        internal static Color GetColorFromHtml(string htmlColor)
        {
            return GetColorFromHtml(htmlColor, false);

        }

        internal static Color GetColorFromHtml(string htmlColor, bool isForeGroundColor)
        {
            try
            {
                return ColorTranslator.FromHtml(htmlColor);
            }
            catch
            {
                if (isForeGroundColor)
                {
                    return Color.Black;
                }
                else {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Numbered 1 to 8 in declaration order; SetRotation casts the stored two-byte value to
        /// this type, and SetExifRotation writes it back.
        /// </summary>
        internal enum ExifOrientation : ushort
        {
            TopLeft = 1,
            TopRight,
            BottomRight,
            BottomLeft,
            LeftTop,
            RightTop,
            RightBottom,
            LeftBottom
        }
    }
}
