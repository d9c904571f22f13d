/*
 * Holds the results of histogram and line analysis. StatisticsInfo carries a histogram, its total
 * Count and a list of ExtremeInfo runs, ordered as index positions. Its search methods walk that
 * list left or right and filter by kind (IsMax or IsMin), by a cumulative SumCount threshold
 * derived from Count, or by run Count. Callers must fill Extremes and Count before searching. The
 * searches return positions in Extremes, or -1 when nothing qualifies. LineInfo gives the angle
 * and length of a two-point segment, and ProtractorInfo asks Opt for a histogram sized from its
 * maximum index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace CGDrawLibrary.Optic
{
    /// <summary>
    /// ヒストグラム作成時の範囲を限定したもの
    /// </summary>
    public class StatisticsInfo
    {
        /// <summary>
        /// ヒストグラム（CV_32SC1型★）
        /// </summary>
        public Mtxa Histogram; 

        /// <summary>
        /// 色チャンネル（0=B, 1=G, 2=R）
        /// </summary>
        public int Channel;

        /// <summary>
        /// 範囲内ピクセル数合計値
        /// </summary>
        public int Count; 

        /// <summary>
        /// ヒストグラムにおいての下限値（非０）
        /// </summary>
        public int MinValue; 

        /// <summary>
        /// ヒストグラムにおいての上限値（非０）
        /// </summary>
        public int MaxValue; 

        /// <summary>
        /// ピクセル数Count/range中の最大左右の極値
        /// </summary>
        public int MaxCount; 
        
        /// <summary>
        /// 左からのCountに対する最大値Indexを取得
        /// </summary>
        /// <param name="countrate">左からのCountレート</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetMaxExtremeIndex_MinValue(double countrate)
        {
            // The threshold is a share of Count: Count 1000 with countrate 0.2 gives 200. The
            // first maximum from the left whose SumCount reaches 200 is returned.
            double maxcount = this.Count * countrate;

            int count = Extremes.Count;
            for (int i = 0; i < count; i++)
            {
                ExtremeInfo info = Extremes[i];
                if (info.IsMax == true && info.SumCount >= maxcount) return i;
            }
            return -1;
        }

        /// <summary>
        /// 右からのCountに対する最大値Indexを取得
        /// </summary>
        /// <param name="countrate">右からのCountレート</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetMaxExtremeIndex_MaxValue(double countrate)
        {
            double maxcount = this.Count * countrate;

            // Scans from the right, so among qualifying maxima the one with the highest position
            // wins.
            for (int i = Extremes.Count - 1; i > -1; i--)
            {
                ExtremeInfo info = Extremes[i];
                if (info.IsMax == true && info.SumCount >= maxcount) return i;
            }
            return -1;
        }

        /// <summary>
        /// 右からのCountに対する対象_ExtremeInfoセットIndexを取得
        /// </summary>
        /// <param name="countrate">右からのCountレート</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetExtremeIndex_MaxValue(double countrate)
        {
            double maxcount = this.Count * countrate;

            // Unlike the methods above, any entry qualifies here, not only maxima.
            for (int i = Extremes.Count - 1; i > -1; i--)
            {
                if (Extremes[i].SumCount >= maxcount) return i;
            }
            return -1;
        }

        /// <summary>
        /// 次の極大値のIndexを求める
        /// </summary>
        /// <param name="index">現在地</param>
        /// <param name="isPrev">極大値は左側か右側か</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetMaxExtremeIndex_Next(int index, bool isPrev)
        {
            int count = Extremes.Count;
            if (isPrev == true)
            {
                // The start position itself is never examined. Starting at 0 going left, or at the
                // last entry going right, leaves nothing to search, and -1 is returned.
                index -= 1;
                if (index < 0) return -1;
                for (int i = index; i > -1; i--) if (Extremes[i].IsMax == true) return i;
            }
            else
            {
                index += 1;
                if (index >= count) return -1;
                for (int i = index; i < count; i++) if (Extremes[i].IsMax == true) return i;
            }
            return -1;
        }

        /// <summary>
        /// 次の極大値のIndexを求める
        /// </summary>
        /// <param name="index">現在地</param>
        /// <param name="countrate">CountレートのLimit</param>
        /// <param name="isPrev">極大値は左側か右側か</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetMaxExtremeIndex_Next(int index, double countrate, bool isPrev)
        {
            // Same walk as the overload above, but a maximum counts only once its SumCount reaches
            // Count times countrate.
            double maxcount = this.Count * countrate;
            int count = Extremes.Count;
            if (isPrev == true)
            {
                index -= 1;
                if (index < 0) return -1;

                ExtremeInfo info;
                for (int i = index; i > -1; i--)
                {
                    info = Extremes[i];
                    if (info.IsMax && info.SumCount >= maxcount) return i;
                }
            }
            else
            {
                index += 1;
                if (index >= count) return -1;
                ExtremeInfo info;
                for (int i = index; i < count; i++)
                {
                    info = Extremes[i];
                    if (info.IsMax && info.SumCount >= maxcount) return i;
                }
            }
            return -1;

        }

        /// <summary>
        /// 次の極小値のIndexを求める
        /// </summary>
        /// <param name="index">現在地</param>
        /// <param name="isPrev">極小値が左側か右側か</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetMinExtremeIndex_Next(int index, bool isPrev)
        {
            // Same walk as GetMaxExtremeIndex_Next, but it stops at the nearest entry flagged
            // IsMin.
            int count = Extremes.Count;
            if (isPrev == true)
            {
                index -= 1;
                if (index < 0) return -1;
                for (int i = index; i > -1; i--) if (Extremes[i].IsMin == true) return i;
            }
            else
            {
                index += 1;
                if (index >= count) return -1;
                for (int i = index; i < count; i++) if (Extremes[i].IsMin == true) return i;
            }
            return -1;
        }

        /// <summary>
        /// 指定のIndex間にて、Count最小値を求める
        /// </summary>
        /// <param name="idx1">極小値が探索のstartのindex</param>
        /// <param name="idx2">極小値が探す対象のindex</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetMinExtremeIndex_MinCountBetween(int idx1, int idx2)
        {
            // Both ends are excluded. With idx1 2 and idx2 6, min becomes 3 and the loop runs over
            // 3 to 5.
            int min = Math.Min(idx1, idx2) + 1;
            int max = Math.Max(idx1, idx2); //最大値なので含まない
            // Adjacent indices leave nothing between them, so -1 is returned.
            if (min == max) return -1;

            // The start value is larger than any expected run Count, so the first minimum in range
            // is taken. The strict comparison keeps the lowest position on ties. When idx1 equals
            // idx2, min exceeds max, the loop never runs, and -1 is returned.
            int count = 100000000;
            int index = -1;
            ExtremeInfo info;
            for (int i = min; i < max; i++) //グルーピングは必ず、始まりは大きい値が来るので、始点は必ずスルーする
            {
                info = Extremes[i]; //上記の通りスタートが極小値
                
                //極小値
                if (info.IsMin == true)
                {
                    if (count > info.Count)
                    {
                        count = info.Count;
                        index = i;
                    }
                }
            }
            return index;
        }
        /// <summary>
        /// 次の極大値のIndexを求める(Count最大のもの)
        /// </summary>
        /// <param name="index">現在地</param>
        /// <param name="isPrev">極大値は左側か右側か</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetMaxExtremeIndex_NextMaxCount(int index, bool isPrev)
        {
            ExtremeInfo info;
            int count = Extremes.Count;
            // Searches the whole side, not just the nearest neighbour, and keeps the maximum with
            // the largest Count. cnt starts at 0, so a maximum with Count 0 is never chosen. On
            // ties, the maximum nearest to index wins because it is met first.
            int result = -1;
            int cnt = 0;
            if (isPrev == true)
            {
                index -= 1;
                if (index < 0) return -1;
                for (int i = index; i > -1; i--)
                {
                    info = Extremes[i];
                    if (info.IsMax == true && info.Count > cnt)
                    {
                        result = i;
                        cnt = info.Count;
                    }
                }
            }
            else
            {
                index += 1;
                if (index >= count) return -1;
                for (int i = index; i < count; i++)
                {
                    info=Extremes[i];
                    if (info.IsMax == true && info.Count > cnt)
                    {
                        result = i;
                        cnt = info.Count;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 指定の画素値から、どの極値に入っているかを求める
        /// </summary>
        /// <param name="value">調査対象の画素値</param>
        /// <returns>外部変数Histogramの配列位置</returns>
        public int GetExtremeIndex_ByValue(int value)
        {
            // Both ends of the range are inclusive. If ranges overlap, the lowest position wins.
            int count = Extremes.Count;
            for (int i = 0; i < count; i++)
            {
                ExtremeInfo info = Extremes[i];
                if (info.ValueStart <= value && value <= info.ValueEnd) return i;
            }
            return -1;
        }

        /// <summary>
        /// ヒストグラムカウント合計に対して左からのレート指定により、画素値を求める
        /// </summary>
        /// <param name="rate">ヒストグラムカウント合計値に対してのレート値（0～1.0）</param>
        /// <returns>画素値</returns>
        public int GetValueByRateOfCount(double rate)
        {
            double rcount = this.Count * rate;
            // Reads the histogram as int bins and stops at the first bin where the running sum
            // reaches Count times rate. Example: bins 5, 10, 20 with Count 35 and rate 0.5 give
            // 17.5. The sums 5 and 15 fall short and 35 reaches it, so 2 is returned. A rate of 0
            // returns 0.
            int[] array = (int[])Histogram.Data;
            int sum=0;
            for (int i = 0; i < array.Length; i++)
            {
                sum += array[i];
                if (rcount <= sum) return i;
            }
            // Reached only when the bins total less than Count times rate, for example with a rate
            // above 1.
            return array.Length - 1;
        }

        /// <summary>
        /// 極値の設定
        /// </summary>
        public List<ExtremeInfo> Extremes = new List<ExtremeInfo>();
    }

    
    /// <summary>
    /// 極値情報
    /// </summary>
    public class ExtremeInfo
    {
        /// <summary>
        /// 極大値の決定
        /// </summary>
        public bool IsMax; //極値ならどれか1つはTrue

        /// <summary>
        /// 極小値の決定
        /// </summary>
        public bool IsMin;

        /// <summary>
        /// 境目である決定（境界タイプをきめる場合はこれ。極大から極小に戻る場合に使用。）
        /// </summary>
        public bool IsBorder;

        /// <summary>
        /// 境目である決定（境界タイプをきめる場合はこれ。極小から極大に戻る場合に使用。）
        /// </summary>
        public bool IsBorderMid;

        /// <summary>
        /// 極値範囲の左側
        /// </summary>
        public int ValueStart;

        /// <summary>
        /// 極値範囲の右側
        /// </summary>
        public int ValueEnd;

        /// <summary>
        /// 極値範囲の境界（中間）
        /// </summary>
        public int ValueBorderMiddle;

        /// <summary>
        /// 極値範囲のヒストグラムカウント合計
        /// </summary>
        public int Count;

        /// <summary>
        /// 左から極値範囲までのヒストグラムカウント累積数
        /// </summary>
        public int SumCount;
    }

    /// <summary>
    /// 直線情報
    /// </summary>
    public class LineInfo
    {
        /// <summary>p1:２点のp1</summary>
        public System.Drawing.Point P1;
        /// <summary>p2:２点のp2</summary>
        public System.Drawing.Point P2;
        /// <summary>LL:P1とP2との距離</summary>
        public int LL;
        /// <summary>Count:部分線上のピクセル数</summary>
        public int Count;
        /// <summary>SumValue：指定の画素値の合計</summary>
        public double SumValue;
        /// <summary>IsLine:直線かどうかを判定</summary>
        public bool IsLine;

        /// <summary>
        /// P1からP2の角度を求める
        /// </summary>
        /// <returns>p1からp2の角度、角度を算出できなければ、０</returns>
        public double GetAngle()
        {
            // Orders the points so p1 has the larger Y, so swapping P1 and P2 gives the same angle
            // unless the line is horizontal. P1 (0,0) and P2 (1,1) give atan2(-1,-1), -135
            // degrees, either way round. Results lie in (-180, 0], or equal 180 for a horizontal
            // line whose p2 is left of p1. Identical points give 0.
            Point p1=P1, p2=P2;
            if (p1.Y < p2.Y)
            {
                p1 = P2;
                p2 = P1;
            }
            return Math.Atan2(p2.Y - p1.Y, p2.X - p1.X) * 180 / Math.PI;
        }
        /// <summary>
        /// P1からP2の直線の長さを求める
        /// </summary>
        /// <returns>ルート((P2.X-P1.X)^2+(P2.Y-P1.Y)^2)</returns>
        public double GetL()
        {
            // Differences and squares are integers until Math.Sqrt. For example, (0,0) to (3,4)
            // gives 5.
            int a = P2.X - P1.X;
            int b = P2.Y - P1.Y;
            return Math.Sqrt(a * a + b * b);
        }
    }

    /// <summary>
    /// 円周情報
    /// </summary>
    public class ProtractorInfo
    {
        /// <summary>小文字「ゼット」で指定のZ座標に対する合計値の格納（pitch=Z間隔）</summary>
        public Mtxa DicAngle;

        /// <summary>
        /// ヒストグラムの最大極値の取得
        /// </summary>
        public int MaxIndexForHistogram;

        /// <summary>
        /// ヒストグラム表示用のヒストグラムを作成する
        /// </summary>
        /// <param name="channels">色チャンネル数</param>
        /// <returns>ヒストグラム</returns>
        public Mtxa MakeHistogram(int channels)
        {
            // Passes 2*MaxIndexForHistogram+1 and MaxIndexForHistogram, along with the channel
            // count. A maximum index of 10 yields 21 and 10.
            return Opt.MakeHistogram((MaxIndexForHistogram * 2) + 1, MaxIndexForHistogram, channels);
        }
    }
}
