/*
 * Converts between System.Drawing bitmaps and Mtxa byte images, and applies per-pixel operations
 * to them: grayscale conversion, conversion to brightness/saturation/doubled hue angle, color
 * masking by those values, box averaging, subtraction, dimming, emphasis against a local average,
 * and white- or black-point color balance. Color images keep one byte[w,3] array per row in B,G,R
 * order, so a bitmap row moves in or out with one buffer copy. Methods with a ref output allocate
 * it only when it is null, so one buffer can be reused across calls or filled rect by rect. Box
 * averages share an integral table, so each output pixel costs four lookups whatever dxy is.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CGDrawLibrary.Optic
{
  /// <summary>
  /// Mtxa 画像処理関数群。
  /// 1チャンネル画像は byte[高さ,幅]、3チャンネル画像は byte[高さ][幅,3] (B,G,R の順) 、
  /// ヒストグラムは Int32 の1次元配列 (角度ヒストグラムは [距離,チャンネル]) 。
  /// </summary>
  public static partial class Opt
  {
    #region 変換

    /// <summary>
    /// ビットマップを 3チャンネル(B,G,R) の Mtxa にする
    /// </summary>
    public static Mtxa BitMapToMtxa(Bitmap bmp)
    {
      int w = bmp.Width;
      int h = bmp.Height;
      Bitmap src = bmp;
      // Other pixel formats are first drawn onto a temporary 24bpp bitmap, so the locked memory
      // below is always 3 bytes per pixel in B,G,R order, the same order as the channel types set
      // on the Mtxa.
      if (bmp.PixelFormat != PixelFormat.Format24bppRgb)
      {
        src = new Bitmap(w, h, PixelFormat.Format24bppRgb);
        using (Graphics g = Graphics.FromImage(src))
        {
          g.DrawImage(bmp, new Rectangle(0, 0, w, h));
        }
      }
      // Height comes first, then width, then 3 channels; the cast below shows Data is then one
      // byte[w,3] array per row.
      Mtxa mtxa = new Mtxa(ArrayValueTypes.mx_Byte, h, w, 3);
      mtxa.SetChannelTypes(ArrayChannelTypes.Color_B, ArrayChannelTypes.Color_G, ArrayChannelTypes.Color_R);
      mtxa.BmpPxFormat = PixelFormat.Format24bppRgb;
      byte[][,] data = (byte[][,])mtxa.Data;
      BitmapData bd = src.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
      try
      {
        // Bitmap rows are padded to a multiple of 4 bytes, so each row is addressed as Scan0 +
        // Stride*y and only its first w*3 bytes are copied. For example, w=5 has 15 data bytes in
        // a 16-byte stride.
        byte[] row = new byte[w * 3];
        for (int y = 0; y < h; y++)
        {
          Marshal.Copy(IntPtr.Add(bd.Scan0, bd.Stride * y), row, 0, row.Length);
          // BlockCopy fills a byte[w,3] in row-major order, so the 15 bytes land as [0,0..2],
          // [1,0..2], … which is each pixel's B,G,R.
          Buffer.BlockCopy(row, 0, data[y], 0, row.Length);
        }
      }
      finally
      {
        src.UnlockBits(bd);
        // Only the temporary converted copy is disposed; the bitmap passed in stays the caller's.
        if (src != bmp) src.Dispose();
      }
      return mtxa;
    }

    /// <summary>
    /// 3チャンネル(B,G,R) または 1チャンネル(グレー) の Mtxa を 24bit ビットマップにする
    /// </summary>
    public static Bitmap MtxaToBitMap(Mtxa mtxa)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
      BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
      try
      {
        byte[] row = new byte[w * 3];
        // The array type of Data picks the path: byte[][,] rows are copied as B,G,R, and a byte[,]
        // gray value is written to all three bytes of its pixel.
        byte[][,] rgb = mtxa.Data as byte[][,];
        byte[,] gray = mtxa.Data as byte[,];
        for (int y = 0; y < h; y++)
        {
          if (rgb != null)
          {
            Buffer.BlockCopy(rgb[y], 0, row, 0, row.Length);
          }
          else
          {
            for (int x = 0; x < w; x++)
            {
              row[x * 3] = row[x * 3 + 1] = row[x * 3 + 2] = gray[y, x];
            }
          }
          Marshal.Copy(row, 0, IntPtr.Add(bd.Scan0, bd.Stride * y), row.Length);
        }
      }
      finally
      {
        bmp.UnlockBits(bd);
      }
      return bmp;
    }

    /// <summary>
    /// RGB を重み付け和でグレー(1チャンネル)にする
    /// </summary>
    public static void MtxaRgbToGrayscale8(Mtxa mtxa, double kr, double kg, double kb, ref Mtxa mtxaout)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      toGray(mtxa, kr, kg, kb, new Rectangle(0, 0, w, h), ref mtxaout);
    }

    /// <summary>
    /// RGB を BT.601 の輝度でグレーにする。null には null を返す
    /// </summary>
    public static Mtxa MtxaRgbToGrayscale8_BT601(Mtxa mtxa)
    {
      if (mtxa == null) return null;
      Mtxa mtxaout = null;
      toGray(mtxa, 0.299, 0.587, 0.114, new Rectangle(0, 0, mtxa.Length[1], mtxa.Length[0]), ref mtxaout);
      return mtxaout;
    }

    /// <summary>
    /// rect 内だけ RGB を BT.601 の輝度でグレーにする
    /// </summary>
    public static void MtxaRgbToGrayscale8_BT601(Mtxa mtxa, Rectangle rect, ref Mtxa mtxaout)
    {
      toGray(mtxa, 0.299, 0.587, 0.114, rect, ref mtxaout);
    }

    /// <summary>
    /// Creates a gray output only when mtxaout is null. Pixels of an existing output outside rect
    /// are left as they were, so several calls with different rects can fill one image. The rect is
    /// clipped to the image first. Example with BT.601 weights: R=200, G=100, B=50 gives
    /// 59.8+58.7+5.7=124.2, plus 0.5 gives 124.7, stored as 124.
    /// </summary>
    private static void toGray(Mtxa mtxa, double kr, double kg, double kb, Rectangle rect, ref Mtxa mtxaout)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      if (mtxaout == null) mtxaout = newGray(h, w);
      byte[][,] src = (byte[][,])mtxa.Data;
      byte[,] dst = (byte[,])mtxaout.Data;
      rect.Intersect(new Rectangle(0, 0, w, h));
      for (int y = rect.Top; y < rect.Bottom; y++)
      {
        byte[,] s = src[y];
        for (int x = rect.Left; x < rect.Right; x++)
        {
          // Channel 2 is R and channel 0 is B, from the B,G,R layout.
          dst[y, x] = clip(s[x, 2] * kr + s[x, 1] * kg + s[x, 0] * kb + 0.5);
        }
      }
    }

    /// <summary>
    /// RGB を (明るさ, 彩度, 色相角度x2) の 3チャンネル Int32 にする (ColorCoordInfo.RgbToBrSaAx2)
    /// </summary>
    public static void MtxaRgbToBrSaAx2(Mtxa mtxa, ref Mtxa mtxaout)
    {
      MtxaRgbToBrSaAx2(mtxa, new Rectangle(0, 0, mtxa.Length[1], mtxa.Length[0]), ref mtxaout);
    }

    /// <summary>
    /// rect 内だけ RGB を (明るさ, 彩度, 色相角度x2) にする
    /// </summary>
    public static void MtxaRgbToBrSaAx2(Mtxa mtxa, Rectangle rect, ref Mtxa mtxaout)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      // The output holds Int32 values, [y][x,0..2] = brightness, saturation, doubled hue angle;
      // this is the layout MtxaRgbFilterByBrSaAx2 reads as mtxaws.
      if (mtxaout == null) mtxaout = new Mtxa(ArrayValueTypes.mx_Int32, h, w, 3);
      byte[][,] src = (byte[][,])mtxa.Data;
      int[][,] dst = (int[][,])mtxaout.Data;
      ColorCoordInfo cc = ColorCoordInfo._Instance;
      rect.Intersect(new Rectangle(0, 0, w, h));
      for (int y = rect.Top; y < rect.Bottom; y++)
      {
        byte[,] s = src[y];
        int[,] d = dst[y];
        for (int x = rect.Left; x < rect.Right; x++)
        {
          int br, sa, ax2;
          // The shared ColorCoordInfo instance takes its arguments in R,G,B order, so the B,G,R
          // channels are passed reversed.
          cc.RgbToBrSaAx2(s[x, 2], s[x, 1], s[x, 0], out br, out sa, out ax2);
          d[x, 0] = br;
          d[x, 1] = sa;
          d[x, 2] = ax2;
        }
      }
    }

    /// <summary>
    /// target の色に当たり、filters のどの色にも当たらない画素だけ RGB を残し、他を 0 にする
    /// </summary>
    public static void MtxaRgbFilterByBrSaAx2(Mtxa mtxa, Mtxa mtxaws, ColorCoordInfo target, ColorCoordInfo[] filters, Rectangle rect, ref Mtxa mtxaout)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      if (mtxaout == null) mtxaout = new Mtxa(ArrayValueTypes.mx_Byte, h, w, 3);
      byte[][,] src = (byte[][,])mtxa.Data;
      // mtxaws is read as the Int32 [br, sa, ax2] image from MtxaRgbToBrSaAx2 and is indexed with
      // the same y and x as mtxa.
      int[][,] ws = (int[][,])mtxaws.Data;
      byte[][,] dst = (byte[][,])mtxaout.Data;
      rect.Intersect(new Rectangle(0, 0, w, h));
      for (int y = rect.Top; y < rect.Bottom; y++)
      {
        byte[,] s = src[y];
        int[,] c = ws[y];
        byte[,] d = dst[y];
        for (int x = rect.Left; x < rect.Right; x++)
        {
          bool hit = isColorOf(target, c[x, 0], c[x, 1], c[x, 2]);
          // Filters are checked only when target already matches. A match with any filter drops
          // the pixel, and null filters means target alone decides.
          if (hit && filters != null)
          {
            foreach (ColorCoordInfo f in filters)
            {
              if (isColorOf(f, c[x, 0], c[x, 1], c[x, 2])) { hit = false; break; }
            }
          }
          // A kept pixel copies all three bytes unchanged and any other pixel in rect is set to 0;
          // pixels outside rect are not written.
          for (int ch = 0; ch < 3; ch++) d[x, ch] = hit ? s[x, ch] : (byte)0;
        }
      }
    }

    /// <summary>
    /// target の色に当たる画素だけ RGB を残し、他を 0 にする
    /// </summary>
    public static void MtxaRgbFilterByBrSaAx2(Mtxa mtxa, Mtxa mtxaws, ColorCoordInfo target, Rectangle rect, ref Mtxa mtxaout)
    {
      MtxaRgbFilterByBrSaAx2(mtxa, mtxaws, target, null, rect, ref mtxaout);
    }

    /// <summary>
    /// 明るさが ThresholdBrightness 以上で、白なら彩度が閾値未満、色なら彩度が閾値以上かつ
    /// 色相 (角度x2) の差が ThresholdAngleX2 以内のとき true
    /// </summary>
    private static bool isColorOf(ColorCoordInfo info, int br, int sa, int ax2)
    {
      if (br < info.ThresholdBrightness) return false;
      int thsa = info.ThresholdSaturation;
      if (info.IsTuningThSaturationByBr)
      {
        // The saturation threshold can scale with brightness in integer arithmetic, with
        // ThresholdMinSaturation as its floor. For example, thsa=60 and br=128 gives 7680/255 =
        // 30, so the threshold is max(ThresholdMinSaturation, 30).
        thsa = Math.Max(info.ThresholdMinSaturation, thsa * br / 255);
      }
      if (info.IsWhite) return sa < thsa;
      if (sa < thsa) return false;
      // Hue is compared in doubled degrees, period 720, against Alpha*2, and the difference is
      // folded to 0..360. For example, ax2=700 and Alpha=10 give |700-20| = 680, folded to 40.
      int da = Math.Abs(ax2 - (int)(info.Alpha * 2)) % 720;
      if (da > 360) da = 720 - da;
      return da <= info.ThresholdAngleX2;
    }

    #endregion

    #region フィルタ

    /// <summary>
    /// 1チャンネル画像の (2*dxy+1) 四方の平均 (端は範囲内だけで平均)
    /// </summary>
    public static Mtxa MtxaAverageEOneChannel8(Mtxa mtxa, int dxy)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[,] src = (byte[,])mtxa.Data;
      Mtxa mtxaout = newGray(h, w);
      byte[,] dst = (byte[,])mtxaout.Data;
      // The integral table is built once. Each output pixel is the rounded mean over its window
      // clipped to the image, so corner windows average fewer pixels.
      long[,] sum = integral(h, w, (y, x) => src[y, x]);
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
          dst[y, x] = boxAverage(sum, h, w, y, x, dxy);
      return mtxaout;
    }

    /// <summary>
    /// 3チャンネル画像の (2*dxy+1) 四方の平均 (端は範囲内だけで平均)
    /// </summary>
    public static Mtxa MtxaAverageRgb24(Mtxa mtxa, int dxy)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[][,] src = (byte[][,])mtxa.Data;
      Mtxa mtxaout = newRgb(h, w);
      byte[][,] dst = (byte[][,])mtxaout.Data;
      // Each channel builds and uses its own integral table, so only one (h+1)x(w+1) long table is
      // needed at a time.
      for (int ch = 0; ch < 3; ch++)
      {
        // The loop variable is copied so the lambda reads this iteration's channel.
        int c = ch;
        long[,] sum = integral(h, w, (y, x) => src[y][x, c]);
        for (int y = 0; y < h; y++)
          for (int x = 0; x < w; x++)
            dst[y][x, c] = boxAverage(sum, h, w, y, x, dxy);
      }
      return mtxaout;
    }

    /// <summary>
    /// (a - ratio * b) * mul を 0..255 に収める (ratio 0.5, mul 2 なら a + (a - b) の鮮鋭化)
    /// </summary>
    public static Mtxa MtxaSubtract8(Mtxa mtxa1, Mtxa mtxa2, double ratio, int mul)
    {
      int h = mtxa1.Length[0];
      int w = mtxa1.Length[1];
      byte[,] a = (byte[,])mtxa1.Data;
      byte[,] b = (byte[,])mtxa2.Data;
      Mtxa mtxaout = newGray(h, w);
      byte[,] dst = (byte[,])mtxaout.Data;
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
          dst[y, x] = clip((a[y, x] - ratio * b[y, x]) * mul + 0.5);
      return mtxaout;
    }

    /// <summary>
    /// 各チャンネルを coef 倍する
    /// </summary>
    public static Mtxa Mtxa3ChannelDimming(Mtxa mtxa, double coef)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[][,] src = (byte[][,])mtxa.Data;
      Mtxa mtxaout = newRgb(h, w);
      byte[][,] dst = (byte[][,])mtxaout.Data;
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
          for (int ch = 0; ch < 3; ch++)
            dst[y][x, ch] = clip(src[y][x, ch] * coef + 0.5);
      return mtxaout;
    }

    /// <summary>
    /// 明るさ (最大チャンネル) が th1 以上の画素はそのまま、th2 以下は 0、その間は明るさに
    /// 比例して暗くする (色相は変えない)。th2 が th1 以上なら th1 で切る
    /// </summary>
    public static Mtxa Mtxa3ChannelDimming(Mtxa mtxa, byte th1, byte th2)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[][,] src = (byte[][,])mtxa.Data;
      Mtxa mtxaout = newRgb(h, w);
      byte[][,] dst = (byte[][,])mtxaout.Data;
      for (int y = 0; y < h; y++)
      {
        byte[,] s = src[y];
        byte[,] d = dst[y];
        for (int x = 0; x < w; x++)
        {
          // Brightness is the largest of the three channels, and one factor f scales all of them,
          // so their ratios stay the same.
          int br = Math.Max(s[x, 0], Math.Max(s[x, 1], s[x, 2]));
          double f;
          // Because of the test order, th1-th2 is divided by only when th2 < br < th1, so the
          // divisor is positive. When th2 >= th1, every pixel is either kept or set to 0. Example:
          // th1=200, th2=100, br=150 gives f=0.5, so (150,60,30) becomes (75,30,15).
          if (br >= th1) f = 1;
          else if (br <= th2) f = 0;
          else f = (double)(br - th2) / (th1 - th2);
          for (int ch = 0; ch < 3; ch++) d[x, ch] = clip(s[x, ch] * f + 0.5);
        }
      }
      return mtxaout;
    }

    /// <summary>
    /// 周囲平均 mtxave より offset を超えて明るい分を gain 倍して強調し、
    /// 元の値の bias 倍に足す (暗い側と平均並みは bias 倍だけ)
    /// </summary>
    public static Mtxa MtxaEmphasis24(Mtxa mtxa, Mtxa mtxave, double gain, double bias, int offset)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[][,] src = (byte[][,])mtxa.Data;
      byte[][,] ave = (byte[][,])mtxave.Data;
      Mtxa mtxaout = newRgb(h, w);
      byte[][,] dst = (byte[][,])mtxaout.Data;
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
          for (int ch = 0; ch < 3; ch++)
          {
            int v = src[y][x, ch];
            // Only the part above ave+offset is amplified. Example: v=180, ave=150, offset=10,
            // gain=2, bias=1 gives d=20 and a result of 180+40 = 220; if v were 155, d<0 and the
            // result is v*bias only.
            int d = v - ave[y][x, ch] - offset;
            dst[y][x, ch] = clip(v * bias + (d > 0 ? d * gain : 0) + 0.5);
          }
      return mtxaout;
    }

    #endregion

    #region 色バランス

    /// <summary>
    /// チャンネルごとに、isWhite なら明るい側 (でなければ暗い側) から数えて
    /// minCount1 画素以上かつ全体の minRatio 以上に達する値を基準色として返す。
    /// minCount2 画素未満の値はノイズとして数えない
    /// </summary>
    public static Color GetColorBalanceFromMtxaRgb24(Mtxa mtxa, bool isWhite, int minCount1, int minCount2, double minRatio)
    {
      return GetColorBalanceFromMtxaRgb24(mtxa, new Rectangle(0, 0, mtxa.Length[1], mtxa.Length[0]), isWhite, minCount1, minCount2, minRatio);
    }

    /// <summary>
    /// rect 内で基準色を求める (上の説明と同じ)
    /// </summary>
    public static Color GetColorBalanceFromMtxaRgb24(Mtxa mtxa, Rectangle rect, bool isWhite, int minCount1, int minCount2, double minRatio)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[][,] src = (byte[][,])mtxa.Data;
      rect.Intersect(new Rectangle(0, 0, w, h));
      // One 256-bin histogram per channel, indexed 0=B, 1=G, 2=R.
      int[,] hist = new int[3, 256];
      for (int y = rect.Top; y < rect.Bottom; y++)
        for (int x = rect.Left; x < rect.Right; x++)
          for (int ch = 0; ch < 3; ch++)
            hist[ch, src[y][x, ch]]++;
      // need is the larger of the two limits. Example: a 100x100 rect with minRatio 0.01 and
      // minCount1 50 gives need = 100.
      double need = Math.Max(minCount1, rect.Width * rect.Height * minRatio);
      int[] refv = new int[3];
      for (int ch = 0; ch < 3; ch++)
      {
        int sum = 0;
        // If need is never reached, a channel gives 0 when isWhite and 255 otherwise.
        refv[ch] = isWhite ? 0 : 255;
        for (int i = 0; i < 256; i++)
        {
          // isWhite scans from 255 downward, otherwise from 0 upward.
          int v = isWhite ? 255 - i : i;
          // Values with fewer than minCount2 pixels are skipped and add nothing to sum.
          if (hist[ch, v] < minCount2) continue;
          sum += hist[ch, v];
          if (sum >= need) { refv[ch] = v; break; }
        }
      }
      // FromArgb takes R,G,B, so the B,G,R array is reversed here.
      return Color.FromArgb(refv[2], refv[1], refv[0]);
    }

    /// <summary>
    /// 基準色 col が無彩色になるよう各チャンネルに倍率を掛ける。
    /// 基準色の最も明るいチャンネルに合わせるが、持ち上げ幅は limit までとする
    /// </summary>
    public static Mtxa ConvertMtxaRgb24ByColorBalance(Mtxa mtxa, Color col, int limit)
    {
      Mtxa mtxaout = null;
      ConvertMtxaRgb24ByColorBalance(mtxa, col, limit, ref mtxaout);
      return mtxaout;
    }

    /// <summary>
    /// 基準色による色バランス変換 (結果を mtxaout に書く)
    /// </summary>
    public static void ConvertMtxaRgb24ByColorBalance(Mtxa mtxa, Color col, int limit, ref Mtxa mtxaout)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      // An existing output is overwritten across the whole image.
      if (mtxaout == null) mtxaout = newRgb(h, w);
      int[] refv = new int[] { col.B, col.G, col.R };
      int top = Math.Max(refv[0], Math.Max(refv[1], refv[2]));
      byte[][] lut = new byte[3][];
      for (int ch = 0; ch < 3; ch++)
      {
        lut[ch] = new byte[256];
        // Each channel's gain lifts it toward the brightest reference channel, but by at most
        // limit. Example: col R=200, G=180, B=150 with limit 30 gives top 200, so R k=1, G
        // k=200/180≈1.11, B k=min(200,180)/150 = 1.2. A zero reference channel keeps k=1.
        double k = refv[ch] > 0 ? (double)Math.Min(top, refv[ch] + limit) / refv[ch] : 1;
        // A per-channel lookup table turns the pixel loop into one table read per byte.
        for (int v = 0; v < 256; v++) lut[ch][v] = clip(v * k + 0.5);
      }
      byte[][,] src = (byte[][,])mtxa.Data;
      byte[][,] dst = (byte[][,])mtxaout.Data;
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
          for (int ch = 0; ch < 3; ch++)
            dst[y][x, ch] = lut[ch][src[y][x, ch]];
    }

    #endregion

    #region 共通

    /// <summary>
    /// h x w byte image flagged as gray with a single Gray channel type; the output shape for
    /// toGray, the one-channel average and the subtraction.
    /// </summary>
    private static Mtxa newGray(int h, int w)
    {
      Mtxa m = new Mtxa(ArrayValueTypes.mx_Byte, h, w);
      m.IsGray = true;
      m.SetChannelTypes(ArrayChannelTypes.Color_Gray);
      return m;
    }

    private static Mtxa newRgb(int h, int w)
    {
      Mtxa m = new Mtxa(ArrayValueTypes.mx_Byte, h, w, 3);
      m.SetChannelTypes(ArrayChannelTypes.Color_B, ArrayChannelTypes.Color_G, ArrayChannelTypes.Color_R);
      return m;
    }

    /// <summary>
    /// Clamps to 0..255 and then truncates, which is why callers add 0.5 first to round.
    /// </summary>
    private static byte clip(double v)
    {
      if (v < 0) return 0;
      if (v > 255) return 255;
      return (byte)v;
    }

    /// <summary>
    /// sum[y+1,x+1] is the total of value over rows 0..y and columns 0..x. Row 0 and column 0 stay
    /// zero, so windows touching the top or left edge need no special case. Example: a 2x2 image of
    /// ones gives sum[2,2] = 4. Sums are long, so 255 over a 10000x10000 area (2.55e10) still fits.
    /// </summary>
    private static long[,] integral(int h, int w, Func<int, int, int> value)
    {
      long[,] sum = new long[h + 1, w + 1];
      for (int y = 0; y < h; y++)
      {
        long row = 0;
        for (int x = 0; x < w; x++)
        {
          row += value(y, x);
          sum[y + 1, x + 1] = sum[y, x + 1] + row;
        }
      }
      return sum;
    }

    private static byte boxAverage(long[,] sum, int h, int w, int y, int x, int dxy)
    {
      // The window is clipped to the image and divided by its real area, rounding half up.
      // Example: dxy=1 at (0,0) covers rows 0..1 and columns 0..1; values 10, 20, 30, 41 give
      // (101+2)/4 = 25.
      int y0 = Math.Max(0, y - dxy), y1 = Math.Min(h, y + dxy + 1);
      int x0 = Math.Max(0, x - dxy), x1 = Math.Min(w, x + dxy + 1);
      long s = sum[y1, x1] - sum[y0, x1] - sum[y1, x0] + sum[y0, x0];
      return (byte)((s + (y1 - y0) * (x1 - x0) / 2) / ((y1 - y0) * (x1 - x0)));
    }

    #endregion
  }
}
