/*
 * Finds straight lines by voting in angle-indexed histograms. MakeProtractors stores cos and sin
 * for each integer angle key. The histogram functions project each selected pixel onto the normal
 * of each nearby key and count it in bin z + OffsetForOrigin1. Input is either bright pixels of a
 * gray image, or edge pixels from MtxaGray8ToNomalAngle8Light8, which
 * MtxaShrinkEOneChannel8_NormalFilter can thin first. SearchStrongLineAngle and SearchLineInfoMax
 * then pick the strongest angle, or one line with its end points. Line keys repeat every 180
 * degrees, while edge normals are stored as 256 steps per full turn.
 */
using System;
using System.Collections.Generic;

namespace CGDrawLibrary.Optic
{
  /// <summary>
  /// Mtxa 画像処理関数群 (直線の角度ヒストグラム)。
  /// 角度キー k は画像座標 (x 右, y 下) での線の向き atan2(dy,dx) を 0..179 度にしたもの。
  /// 線の位置は法線 (-sin k, cos k) 方向の距離 z = -x sin k + y cos k で、
  /// ヒストグラムの z + OffsetForOrigin1 段目に数える。
  /// 法線角度画像は明るい側から暗い側へ向かう方向 (度) を 256 段にしたもの。
  /// </summary>
  public static partial class Opt
  {
    /// <summary>
    /// startAngle から count 個の角度 (1度刻み) の分度器を作る。
    /// DicAngle は線の向き (cos, sin)、MaxIndexForHistogram は w x h の対角長
    /// </summary>
    public static Dictionary<int, ProtractorInfo> MakeProtractors(int w, int h, int startAngle, int count)
    {
      Dictionary<int, ProtractorInfo> dic = new Dictionary<int, ProtractorInfo>();
      // |z| cannot exceed the image diagonal, so the diagonal sets the histogram half-size.
      // Example: 640x480 gives 800.
      int max = (int)Math.Ceiling(Math.Sqrt((double)w * w + (double)h * h));
      for (int i = 0; i < count; i++)
      {
        int key = startAngle + i;
        ProtractorInfo p = new ProtractorInfo();
        p.MaxIndexForHistogram = max;
        p.DicAngle = new Mtxa(ArrayValueTypes.mx_Double, 2);
        double[] cs = (double[])p.DicAngle.Data;
        cs[0] = Math.Cos(key * Math.PI / 180);
        cs[1] = Math.Sin(key * Math.PI / 180);
        dic[key] = p;
      }
      return dic;
    }

    /// <summary>
    /// threshold 以上の画素で、angle±delta 度の各角度について線の位置 z ごとの画素数を数える
    /// (mtxa が null なら空)
    /// </summary>
    public static Dictionary<int, Mtxa> GetHistogramAngle_OneChannel8(Mtxa mtxa, Dictionary<int, ProtractorInfo> dic, int threshold, int angle, int delta)
    {
      Dictionary<int, Mtxa> res = new Dictionary<int, Mtxa>();
      if (mtxa == null) return res;
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[,] src = (byte[,])mtxa.Data;
      List<int> xs = new List<int>();
      List<int> ys = new List<int>();
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
          if (src[y, x] >= threshold) { xs.Add(x); ys.Add(y); }

      foreach (KeyValuePair<int, ProtractorInfo> kv in dic)
      {
        // Keys are compared with period 180, so keys 179 and 1 are 2 degrees apart.
        if (Math.Abs(angleDiff(kv.Key, angle, 180)) > delta) continue;
        Mtxa hist = makeAngleHistogram(kv.Value, w, h, 1);
        int[] hd = (int[])hist.Data;
        double[] cs = (double[])kv.Value.DicAngle.Data;
        int org = hist.OffsetForOrigin1;
        for (int i = 0; i < xs.Count; i++)
        {
          // z = -x sin k + y cos k, rounded. Example: for key 0 (a horizontal line), z = y, so
          // every selected pixel on row 50 falls in one bin.
          hd[(int)Math.Round(-xs[i] * cs[1] + ys[i] * cs[0]) + org]++;
        }
        res[kv.Key] = hist;
      }
      return res;
    }

    /// <summary>
    /// 一番強い線の角度を返す (どの角度にも画素が無ければ -1)。
    /// 強さは位置ヒストグラムの2乗和で、minKey..maxKey はその 95% 以上が続く角度の範囲
    /// </summary>
    public static int SearchStrongLineAngle(Dictionary<int, Mtxa> dic, out int minKey, out int maxKey)
    {
      Dictionary<int, double> power = new Dictionary<int, double>();
      int best = -1;
      foreach (KeyValuePair<int, Mtxa> kv in dic)
      {
        double p = 0;
        foreach (int c in (int[])kv.Value.Data) p += (double)c * c;
        power[kv.Key] = p;
        // A key needs positive power to be chosen. Squaring the counts favours keys whose pixels
        // pile into few bins, which happens when the key is aligned with a line.
        if (p > 0 && (best < 0 || p > power[best])) best = kv.Key;
      }
      minKey = maxKey = best;
      if (best < 0) return -1;
      double limit = power[best] * 0.95;
      double pw;
      while (power.TryGetValue(mod(minKey - 1, 180), out pw) && pw >= limit && minKey > best - 90) minKey--;
      while (power.TryGetValue(mod(maxKey + 1, 180), out pw) && pw >= limit && maxKey < best + 90) maxKey++;
      return best;
    }

    /// <summary>
    /// グレー画像から、dxy 離れた画素との差 (Sobel) で法線角度画像 [0] と強さ画像 [1] を作る
    /// </summary>
    public static Mtxa[] MtxaGray8ToNomalAngle8Light8(Mtxa mtxa, int dxy)
    {
      int h = mtxa.Length[0];
      int w = mtxa.Length[1];
      byte[,] src = (byte[,])mtxa.Data;
      Mtxa ma = newNormal(h, w, ArrayChannelTypes.NormalAngle);
      Mtxa ml = newNormal(h, w, ArrayChannelTypes.Color_Gray);
      byte[,] an = (byte[,])ma.Data;
      byte[,] li = (byte[,])ml.Data;
      int[,] gxs = new int[h, w];
      int[,] gys = new int[h, w];
      for (int y = dxy; y < h - dxy; y++)
        for (int x = dxy; x < w - dxy; x++)
        {
          // Sobel sums with spacing dxy: gx is right minus left and gy is down minus up. Pixels
          // within dxy of the border are not computed and keep 0 in both outputs.
          gxs[y, x] = src[y - dxy, x + dxy] + 2 * src[y, x + dxy] + src[y + dxy, x + dxy]
                    - src[y - dxy, x - dxy] - 2 * src[y, x - dxy] - src[y + dxy, x - dxy];
          gys[y, x] = src[y + dxy, x - dxy] + 2 * src[y + dxy, x] + src[y + dxy, x + dxy]
                    - src[y - dxy, x - dxy] - 2 * src[y - dxy, x] - src[y - dxy, x + dxy];
        }
      // 角度は周囲 (4*dxy+1) 四方の差の合計から求める (斜めの縁の階段で向きがぶれないように)
      long[,] sx = integral(h, w, (y, x) => gxs[y, x]);
      long[,] sy = integral(h, w, (y, x) => gys[y, x]);
      for (int y = dxy; y < h - dxy; y++)
        for (int x = dxy; x < w - dxy; x++)
        {
          int gx = gxs[y, x], gy = gys[y, x];
          if (gx == 0 && gy == 0) continue;
          // Strength is the gradient magnitude divided by 4. Example: a vertical step from 0 to
          // 100 gives gx=400, so the strength is 100.
          li[y, x] = clip(Math.Sqrt((double)gx * gx + (double)gy * gy) / 4);
          // With radius 2*dxy the window is (4*dxy+1) pixels square, matching the comment above.
          double ax = boxSum(sx, h, w, y, x, dxy * 2), ay = boxSum(sy, h, w, y, x, dxy * 2);
          // Negating both sums points from bright toward dark. The angle is stored as 256 steps
          // per turn, so 90° becomes 64.
          an[y, x] = toAngle8(Math.Atan2(-ay, -ax) * 180 / Math.PI);
        }
      return new Mtxa[] { ma, ml };
    }

    /// <summary>
    /// 法線が angle±dist 度で強さが threshold 以上の画素を残し、法線方向に細らせる
    /// (法線方向の前後より強い画素だけ)。[0] 法線角度、[1] 強さ
    /// </summary>
    public static Mtxa[] MtxaShrinkEOneChannel8_NormalFilter(Mtxa mtxaAngle, Mtxa mtxaLight, int angle, int dist, byte threshold)
    {
      int h = mtxaAngle.Length[0];
      int w = mtxaAngle.Length[1];
      byte[,] an = (byte[,])mtxaAngle.Data;
      byte[,] li = (byte[,])mtxaLight.Data;
      Mtxa ma = newNormal(h, w, ArrayChannelTypes.NormalAngle);
      Mtxa ml = newNormal(h, w, ArrayChannelTypes.Color_Gray);
      byte[,] an2 = (byte[,])ma.Data;
      byte[,] li2 = (byte[,])ml.Data;
      for (int y = 1; y < h - 1; y++)
        for (int x = 1; x < w - 1; x++)
        {
          int l = li[y, x];
          if (l == 0 || l < threshold) continue;
          double deg = fromAngle8(an[y, x]);
          if (Math.Abs(angleDiff(deg, angle, 360)) > dist) continue;
          double r = deg * Math.PI / 180;
          int sx = (int)Math.Round(Math.Cos(r));
          int sy = (int)Math.Round(Math.Sin(r));
          // The neighbours are the pixels one step back and one step forward along the rounded
          // normal. A pixel is kept only if it is stronger than the one behind and not weaker than
          // the one ahead, so of two equal neighbours only the rear one survives.
          if (l <= li[y - sy, x - sx] || l < li[y + sy, x + sx]) continue;
          an2[y, x] = an[y, x];
          li2[y, x] = (byte)l;
        }
      return new Mtxa[] { ma, ml };
    }

    /// <summary>
    /// 強さが threshold 以上で法線が angle±dist 度の画素を、法線 angle の線の向き (angle+90)±width 度の
    /// 各角度について、線の位置 z ごとに [画素数, 線方向の最小位置, 最大位置, 強さの合計] で数える
    /// </summary>
    public static Dictionary<int, Mtxa> GetHistogramAngle_NomalAngle8Light8(Mtxa mtxaAngle, Mtxa mtxaLight, Dictionary<int, ProtractorInfo> dic, byte threshold, int angle, int dist, int width)
    {
      Dictionary<int, Mtxa> res = new Dictionary<int, Mtxa>();
      int h = mtxaAngle.Length[0];
      int w = mtxaAngle.Length[1];
      byte[,] an = (byte[,])mtxaAngle.Data;
      byte[,] li = (byte[,])mtxaLight.Data;
      for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
        {
          int l = li[y, x];
          if (l == 0 || l < threshold) continue;
          double deg = fromAngle8(an[y, x]);
          if (Math.Abs(angleDiff(deg, angle, 360)) > dist) continue;
          // The line runs at the normal plus 90°, and each pixel votes in every key within ±width
          // of that.
          int lineKey = (int)Math.Round(deg + 90);
          for (int a = lineKey - width; a <= lineKey + width; a++)
          {
            int key = mod(a, 180);
            ProtractorInfo p;
            if (!dic.TryGetValue(key, out p)) continue;
            Mtxa hist;
            // A key's histogram is created on its first vote. Keys missing from dic are skipped.
            if (!res.TryGetValue(key, out hist))
            {
              hist = makeAngleHistogram(p, w, h, 4);
              res[key] = hist;
            }
            int[,] hd = (int[,])hist.Data;
            double[] cs = (double[])p.DicAngle.Data;
            int z = (int)Math.Round(-x * cs[1] + y * cs[0]) + hist.OffsetForOrigin1;
            // z is the offset across the line, computed as before. t = x cos k + y sin k is the
            // position along the line, and channels 1 and 2 keep its smallest and largest value.
            int t = (int)Math.Round(x * cs[0] + y * cs[1]);
            // While a bin's count is still 0, its first pixel sets both the minimum and the
            // maximum.
            if (hd[z, 0] == 0 || t < hd[z, 1]) hd[z, 1] = t;
            if (hd[z, 0] == 0 || t > hd[z, 2]) hd[z, 2] = t;
            hd[z, 0]++;
            hd[z, 3] += l;
          }
        }
      return res;
    }

    /// <summary>
    /// minAngle..maxAngle 度 (180 度で折り返す) の中で画素数が一番多い線を返す (無ければ null)。
    /// key はその角度、max はその位置の段
    /// </summary>
    public static LineInfo SearchLineInfoMax(Dictionary<int, Mtxa> dic, int minAngle, int maxAngle, out int key, out int max)
    {
      key = -1;
      max = -1;
      int bestCount = 0;
      int bestSum = 0;
      for (int a = minAngle; a <= maxAngle; a++)
      {
        Mtxa hist;
        int k = mod(a, 180);
        if (!dic.TryGetValue(k, out hist)) continue;
        int[,] hd = (int[,])hist.Data;
        int n = hd.GetLength(0);
        for (int i = 0; i < n; i++)
        {
          // A tie in pixel count goes to the larger strength sum. On a full tie the first bin
          // found in scan order is kept.
          if (hd[i, 0] > bestCount || (hd[i, 0] == bestCount && hd[i, 0] > 0 && hd[i, 3] > bestSum))
          {
            bestCount = hd[i, 0];
            bestSum = hd[i, 3];
            key = k;
            max = i;
          }
        }
      }
      if (key < 0) return null;

      int[,] best = (int[,])dic[key].Data;
      double c = Math.Cos(key * Math.PI / 180);
      double s = Math.Sin(key * Math.PI / 180);
      int z = max - dic[key].OffsetForOrigin1;
      LineInfo info = new LineInfo();
      // End points invert the projection: point = z·(-sin, cos) + t·(cos, sin). Example: key 0,
      // z=50, and t from 10 to 90 give (10,50) to (90,50).
      info.P1 = new System.Drawing.Point((int)Math.Round(-z * s + best[max, 1] * c), (int)Math.Round(z * c + best[max, 1] * s));
      info.P2 = new System.Drawing.Point((int)Math.Round(-z * s + best[max, 2] * c), (int)Math.Round(z * c + best[max, 2] * s));
      info.LL = (int)info.GetL();
      info.Count = best[max, 0];
      info.SumValue = best[max, 3];
      info.IsLine = true;
      return info;
    }

    private static Mtxa makeAngleHistogram(ProtractorInfo p, int w, int h, int channels)
    {
      // The protractor's own histogram size is used when it covers this image's diagonal.
      // Otherwise a histogram of 2*max+1 bins centred on max is built.
      int max = Math.Max(p.MaxIndexForHistogram, (int)Math.Ceiling(Math.Sqrt((double)w * w + (double)h * h)));
      return max == p.MaxIndexForHistogram ? p.MakeHistogram(channels) : MakeHistogram(max * 2 + 1, max, channels);
    }

    private static double boxSum(long[,] sum, int h, int w, int y, int x, int d)
    {
      int y0 = Math.Max(0, y - d), y1 = Math.Min(h, y + d + 1);
      int x0 = Math.Max(0, x - d), x1 = Math.Min(w, x + d + 1);
      return sum[y1, x1] - sum[y0, x1] - sum[y1, x0] + sum[y0, x0];
    }

    private static Mtxa newNormal(int h, int w, ArrayChannelTypes type)
    {
      Mtxa m = new Mtxa(ArrayValueTypes.mx_Byte, h, w);
      m.SetChannelTypes(type);
      return m;
    }

    private static byte toAngle8(double deg)
    {
      // mod keeps negative angles in range. Example: -90° gives -64, then 192.
      return (byte)(mod((int)Math.Round(deg * 256 / 360), 256));
    }

    private static double fromAngle8(byte v)
    {
      return v * 360.0 / 256;
    }

    /// <summary>a - b を -period/2..period/2 にする</summary>
    private static double angleDiff(double a, double b, int period)
    {
      double d = (a - b) % period;
      // period/2 is integer division. Example: angleDiff(350, 10, 360) takes 340 to -20.
      if (d > period / 2) d -= period;
      if (d < -period / 2) d += period;
      return d;
    }

    private static int mod(int a, int n)
    {
      // Gives a result in 0..n-1 for negative a as well, for example mod(-2, 180) = 178.
      return ((a % n) + n) % n;
    }
  }
}
