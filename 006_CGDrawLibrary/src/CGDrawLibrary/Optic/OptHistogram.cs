/*
 * Builds 256-bin histograms of one-channel images, smooths them, and derives statistics from them:
 * a trimmed value range, a pixel total, the peak bin count, and a list of peaks and valleys.
 * getThresholdForMono_Existence uses that list to pick a threshold in the valley between the main
 * peak and a second peak. CountPixcelOneChannel counts pixels that pass one threshold in both an
 * image and a mask. Histograms are Int32 Mtxa from MakeHistogram, whose OffsetForOrigin1 marks the
 * bin standing for value 0.
 */
using System;
using System.Drawing;

namespace CGDrawLibrary.Optic
{
  /// <summary>
  /// Mtxa 画像処理関数群 (ヒストグラムと統計)
  /// </summary>
  public static partial class Opt
  {
    /// <summary>
    /// 1チャンネル画像の 256 段ヒストグラム (Int32 1次元)
    /// </summary>
    public static Mtxa GetHistogramOneChannel8(Mtxa mtxa)
    {
      Mtxa hist = null;
      GetHistogramOneChannel8(mtxa, new Rectangle(0, 0, mtxa.Length[1], mtxa.Length[0]), ref hist);
      return hist;
    }

    /// <summary>
    /// rect 内の画素を mtxaHist に数え足す (null なら作る)
    /// </summary>
    public static void GetHistogramOneChannel8(Mtxa mtxa, Rectangle rect, ref Mtxa mtxaHist)
    {
      // Counts are added to whatever mtxaHist already holds, so several rects or images can be
      // summed into one histogram.
      if (mtxaHist == null) mtxaHist = MakeHistogram(256, 0, 1);
      int[] hist = (int[])mtxaHist.Data;
      byte[,] src = (byte[,])mtxa.Data;
      rect.Intersect(new Rectangle(0, 0, mtxa.Length[1], mtxa.Length[0]));
      for (int y = rect.Top; y < rect.Bottom; y++)
        for (int x = rect.Left; x < rect.Right; x++)
          hist[src[y, x]]++;
    }

    /// <summary>
    /// ヒストグラムの前後 count 段の移動平均 (端は範囲内だけで平均)
    /// </summary>
    public static Mtxa GetAverageHistogram(Mtxa hist, int count)
    {
      int[] src = (int[])hist.Data;
      int n = src.Length;
      Mtxa mtxaout = MakeHistogram(n, hist.OffsetForOrigin1, 1);
      int[] dst = (int[])mtxaout.Data;
      for (int i = 0; i < n; i++)
      {
        // The window is clipped at the ends and the mean is truncated by integer division.
        // Example: count=2 at i=0 averages bins 0..2 over 3.
        int i0 = Math.Max(0, i - count), i1 = Math.Min(n - 1, i + count);
        long s = 0;
        for (int j = i0; j <= i1; j++) s += src[j];
        dst[i] = (int)(s / (i1 - i0 + 1));
      }
      return mtxaout;
    }

    /// <summary>
    /// 0 を除いた値 (1 以上) について、左右から minRate / maxRate の画素を除いた範囲
    /// (MinValue..MaxValue)、合計画素数、範囲内の最大度数と、範囲内の極値 (山と谷) を求める
    /// </summary>
    public static StatisticsInfo GetStatisticsInfo(Mtxa hist, double minRate, double maxRate)
    {
      int[] h = (int[])hist.Data;
      StatisticsInfo info = new StatisticsInfo();
      info.Histogram = hist;
      long total = 0;
      // Bin 0 is left out of the total, the range, the peak and the extremes.
      for (int i = 1; i < h.Length; i++) total += h[i];
      info.Count = (int)total;
      long sum = 0;
      info.MinValue = 1;
      for (int i = 1; i < h.Length; i++)
      {
        sum += h[i];
        // MinValue is the first bin where the running count exceeds total*minRate. Example: total
        // 1000 and minRate 0.01 stops where the sum first passes 10. MaxValue is found the same
        // way from the top.
        if (sum > total * minRate) { info.MinValue = i; break; }
      }
      sum = 0;
      info.MaxValue = h.Length - 1;
      for (int i = h.Length - 1; i >= 1; i--)
      {
        sum += h[i];
        if (sum > total * maxRate) { info.MaxValue = i; break; }
      }
      for (int i = info.MinValue; i <= info.MaxValue; i++)
      {
        if (info.MaxCount < h[i]) info.MaxCount = h[i];
      }

      // 平らな所はまとめて1つの段とし、両隣より高ければ山、低ければ谷とする (範囲の端は片側だけで判断)
      int cum = 0;
      for (int i = 1; i < info.MinValue; i++) cum += h[i];
      int s = info.MinValue;
      int prev = -1;
      while (s <= info.MaxValue)
      {
        int e = s;
        while (e + 1 <= info.MaxValue && h[e + 1] == h[s]) e++;
        int count = 0;
        for (int i = s; i <= e; i++) count += h[i];
        cum += count;
        int next = e + 1 <= info.MaxValue ? h[e + 1] : -1;
        bool isMax = (prev < 0 || prev < h[s]) && (next < 0 || next < h[s]);
        bool isMin = (prev < 0 || prev > h[s]) && (next < 0 || next > h[s]);
        if ((isMax || isMin) && !(prev < 0 && next < 0))
        {
          ExtremeInfo ex = new ExtremeInfo();
          ex.IsMax = isMax;
          ex.IsMin = isMin;
          ex.ValueStart = s;
          ex.ValueEnd = e;
          ex.ValueBorderMiddle = (s + e) / 2;
          ex.Count = count;
          // SumCount is the running count through e, including the bins below MinValue.
          ex.SumCount = cum;
          info.Extremes.Add(ex);
        }
        prev = h[s];
        s = e + 1;
      }
      return info;
    }

    /// <summary>
    /// 一番大きい山 (地の色) の他に、山の 3/4 以下の谷を挟んで画素が有る山 (対象物) が有れば、
    /// その谷の値を閾値として返す (thSub はその山の値)。無ければ 0 を返す
    /// </summary>
    public static byte getThresholdForMono_Existence(StatisticsInfo info, out byte thSub)
    {
      int[] h = (int[])info.Histogram.Data;
      int main = -1;
      foreach (ExtremeInfo ex in info.Extremes)
      {
        // The main peak is the peak whose middle bin is highest.
        if (ex.IsMax && (main < 0 || h[ex.ValueBorderMiddle] > h[main])) main = ex.ValueBorderMiddle;
      }
      // thSub holds the main peak when there is one, and 0 when there is none.
      thSub = (byte)Math.Max(main, 0);
      if (main < 0) return 0;

      int best = -1;
      int bestValley = 0;
      foreach (ExtremeInfo ex in info.Extremes)
      {
        int p = ex.ValueBorderMiddle;
        if (!ex.IsMax || p == main) continue;
        // 山の間で一番低い所 (平らなら真ん中) を谷とする
        int lo = Math.Min(p, main), hi = Math.Max(p, main);
        int vmin = int.MaxValue, v0 = lo, v1 = lo;
        // The valley is the lowest bin strictly between the two peaks. Equal bins extend it only
        // while they are contiguous, and the valley value is the middle of that first lowest run.
        for (int i = lo + 1; i < hi; i++)
        {
          if (h[i] < vmin) { vmin = h[i]; v0 = v1 = i; }
          else if (h[i] == vmin && v1 == i - 1) v1 = i;
        }
        // vmin stays int.MaxValue when the peaks are adjacent. Otherwise the valley must be at
        // most 3/4 of the second peak: a peak of 100 accepts 75 and rejects 76.
        if (vmin == int.MaxValue || vmin * 4 > h[p] * 3) continue;
        int valley = (v0 + v1) / 2;
        // 谷より山の側の画素数が全体の 1% 以上のものだけ
        long mass = 0;
        // The bins beyond the valley on the second peak's side, within MinValue..MaxValue, must
        // hold at least 1% of Count.
        int from = p > main ? valley + 1 : info.MinValue;
        int to = p > main ? info.MaxValue : valley - 1;
        for (int i = from; i <= to; i++) mass += h[i];
        if (mass * 100 < info.Count) continue;
        // Among the peaks that pass, the tallest one wins.
        if (best < 0 || h[p] > h[best]) { best = p; bestValley = valley; }
      }
      if (best < 0) return 0;
      thSub = (byte)best;
      return (byte)bestValley;
    }

    /// <summary>
    /// mtxa が threshold 以上で、mask (の最初のチャンネル) も threshold 以上の画素を数える
    /// </summary>
    public static int CountPixcelOneChannel(Mtxa mtxa, Mtxa mask, int threshold)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[,] src = (byte[,])mtxa.Data;
      byte[][,] rgb = mask.Data as byte[][,];
      byte[,] gray = mask.Data as byte[,];
      int n = 0;
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
        {
          // The mask may be a color image, in which case channel 0 (B) is read, or a gray image;
          // it is indexed with mtxa's size.
          int m = rgb != null ? rgb[y][x, 0] : gray[y, x];
          if (src[y, x] >= threshold && m >= threshold) n++;
        }
      return n;
    }

    /// <summary>
    /// count 段のヒストグラム (Int32) を作る。center 段目が値 0 (OffsetForOrigin1)。
    /// channels が 1 なら1次元、それ以外は [段, チャンネル]
    /// </summary>
    public static Mtxa MakeHistogram(int count, int center, int channels)
    {
      Mtxa m = channels == 1
        ? new Mtxa(ArrayValueTypes.mx_Int32, count)
        : new Mtxa(ArrayValueTypes.mx_Int32, count, channels);
      m.OffsetForOrigin1 = center;
      m.SetChannelTypes(ArrayChannelTypes.Histogram);
      return m;
    }
  }
}
