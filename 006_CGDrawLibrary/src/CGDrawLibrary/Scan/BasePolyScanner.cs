/*
 * Turns polygon data into horizontal runs of integer pixel coordinates and reports them through
 * callbacks. Scan walks each part of ScanData.PolySet one row at a time. For each row, scanY
 * reports the row through ChangeY and passes every left/right edge pair to scanOneLine.
 * scanOneLine solves both edge functions for X, and scanX reports the resulting runs through
 * ChangeX. The area overload works the same way but clips rows and runs to a rectangle;
 * ConvertToIntMode decides how fractional coordinates become integers, and Test checks a point
 * against the same edges without any rounding.
 */
using System;

using System.Runtime.ExceptionServices;
using System.Security;

namespace CGDrawLibrary.Scan
{
    /// <summary>
    /// ベース ポリゴン スキャナ（同期更新無し用）
    /// ポリゴンデータの走査を行う
    /// </summary>
    public class BasePolyScanner
    {
        //アクティブなデータをセットするプロパティ
        public BasePolyDataForScan ScanData;

        /// <summary>
        /// Called once for each scanned row, with the row already converted to an integer by toInt.
        /// </summary>
        public delegate void ChangeY_Method(int y);
        public ChangeY_Method ChangeY;

        /// <summary>
        /// Receives the start and end column of a run; a one-column run comes with equal values.
        /// Both ScanValue arguments are the same shared _ValueForScan instance.
        /// </summary>
        public delegate void ChangeX_Method(int x0, int x1, ScanValue value0, ScanValue value1);
        public ChangeX_Method ChangeX;



        //****キャスト モード 



        protected ConvertToInt toInt = null;

        protected ToIntMode _ToIntMode;
        /// <summary>
        /// Setting the mode swaps toInt and getMaxForInt together, so they always follow the same
        /// rounding rule. An unlisted value hits the default branch and keeps the previous
        /// delegates.
        /// </summary>
        public ToIntMode ConvertToIntMode { get { return _ToIntMode; }
            set { _ToIntMode = value;
                switch (value)
                {
                    case ToIntMode.Floor:
                        toInt = toIntFloor;
                        getMaxForInt = getMaxForIntFloor;
                        break;
                    case ToIntMode.Round:
                        toInt = toIntRound;
                        getMaxForInt = getMaxForIntRound;
                        break;
                    case ToIntMode.Ceiling:
                        toInt = toIntCeiling;
                        getMaxForInt = getMaxForIntCeiling;
                        break;
                    default: break;
                }
            }
        } //toIntを変更するための窓



        /// <summary>
        /// Gives the largest value that still converts to the same integer. For example, 2.3 gives
        /// 2.9999 under Floor, 2.4999 under Round, and 3 under Ceiling.
        /// </summary>
        protected GetMaxForIntDG getMaxForInt; //目いっぱいの一回り小さい数字を出力

        protected ScanValue _ValueForScan = new ScanValue(); //スキャンの際に調べるインスタンス
        protected ScanValue _ValueForScan2 = new ScanValue(); //スキャンの際に調べるインスタンス



        //****初期化



        public BasePolyScanner()
        {
            //初期値の割り当て(ToIntModeの初期化)
            ConvertToIntMode = ToIntMode.Round;
        }
        /// <summary>
        /// A mode must be assigned in every constructor, because toInt starts out null and every
        /// scan path calls it.
        /// </summary>
        public BasePolyScanner(BasePolyDataForScan data)
        {
            //初期値の割り当て(ToIntModeの初期化)
            ConvertToIntMode = ToIntMode.Round;

            ScanData = data;
        }

        ~BasePolyScanner()
        {
        }



        //****スキャン用メソッド


        /// <summary>
        /// スキャン用メソッド
        /// </summary>
        public virtual void Scan()
        {
            // Unset callbacks are replaced with empty methods, so a scan can run without a
            // listener.
            if (ChangeY == null) { ChangeY = changeY_Non; }
            if (ChangeX == null) { ChangeX = changeX_Non; }

            double prvY = 0, maxY;
            int i = 0;
            foreach (PartPolyForScan parts in ScanData.PolySet)
            {
                prvY = -100000000;

                // When the part starts and ends on the same integer row, it is scanned once with
                // posY 1, and only edge pairs whose bottom is Terminal produce runs.
                if (toInt(parts.StartY) == toInt(parts.EndY))
                { scanY(parts, parts.StartY, 1); }
                else //ScanX一行に収まっていない場合
                {
                    maxY = parts.EndY;
                    prvY = 0;
                    int prvIntY = -1;
                    // y steps by whole units from the fractional start, so the edges are sampled
                    // at the same fractional offset in every row.
                    for (double y = parts.StartY; y <= maxY; y++)
                    {
                        // An extra sample at y - 0.5 is added when the integer row jumped by more
                        // than one since the previous step. The prvIntY > -1 guard leaves out the
                        // first step and any row below zero.
                        if (prvIntY > -1 && toInt(y) - prvIntY > 1)
                        { scanY(parts, y - 0.5, 0); }

                        scanY(parts, y, 0); //毎回計算
                        prvY = y;
                        prvIntY = toInt(y);
                    }

                    // Makes sure the last row gets a sample. For example, in Round mode, StartY
                    // 0.2 and EndY 3.6 step through rows 0 to 3 (y 3.2), but 3.6 rounds to 4, so y
                    // 3.6 is scanned as well.
                    if (toInt(prvY) < toInt(maxY)) { scanY(parts, maxY, 0); } //ラインスタックチェック
                }

                i++;
                // The loop ends as soon as i reaches PolySet_Count, so later entries of PolySet
                // are not scanned.
                if (i >= ScanData.PolySet_Count) { break; }
            }
        }


        protected virtual void scanY(PartPolyForScan poly, double y, short posY)
        {
            //---------------BasePolyScanner
            ChangeY(toInt(y));

            // posY 1 only comes from single-row parts; then only pairs ending at a Terminal bottom
            // are scanned.
            if (posY == 1) //滞在はBottomに限る
            {
                int i = 0;
                foreach (PartLinesForScan lines in poly.Lines)
                {
                    if (lines.BottomMode == PartLineAreaMode.Terminal)
                    { scanOneLine(lines, y, 1); }

                    i++;
                    if (i >= poly.Lines_Count) { break; }
                }
            }
            else
            {
                int i = 0;
                foreach (PartLinesForScan lines in poly.Lines)
                {
                    scanOneLine(lines, y, 0);

                    i++;
                    if (i >= poly.Lines_Count) { break; }
                }
            }
        }


        protected virtual void scanOneLine(PartLinesForScan lines, double y, short posY)
        {
            //スキャンのメインソース
            double x0, x1;

            //左右坐標を厳密に計算
            x0 = Geometry.GetPointXOnLineFunction(lines.Line1.FX, y);
            // The two edges are evaluated at the exact fractional y, and rounding happens only in
            // scanX.
            x1 = Geometry.GetPointXOnLineFunction(lines.Line2.FX, y);
            scanX(x0, x1);
        }



        //AreaLimit（エリア制限）



        public virtual void Scan(double minX, double maxX, double minY, double maxY)
        {
            if (ChangeY == null) { ChangeY = new ChangeY_Method(changeY_Non); }
            if (ChangeX == null) { ChangeX = new ChangeX_Method(changeX_Non); }

            double prvY;
            int i = 0;

            // An empty set returns before any callback is made.
            if (ScanData.PolySet_Count < 1) { return; }

            foreach (PartPolyForScan parts in ScanData.PolySet)
            {
                //スキャンエリア内に入っているかチェック
                if (CGCulc.TestAreaAB(parts.StartY, parts.EndY, minY, maxY) == false)
                {
                    i++;
                    if (i >= ScanData.PolySet_Count) { break; }
                    continue;
                }

                //スキャン予定のY範囲を調整
                double startY = parts.StartY, endY = parts.EndY;
                // The row range is clamped to minY and maxY before stepping, so rows outside the
                // window are never reported.
                if (startY < minY) { startY = minY; }
                if (endY > maxY) { endY = maxY; }

                // Unlike the unclipped Scan, a single-row part here is scanned with every edge
                // pair, because this scanY does not look at posY.
                if (toInt(startY) == toInt(endY))
                { scanY(parts, startY, 0, minX, maxX); }
                else
                {
                    prvY = 0;
                    double prvIntY = -1;
                    for (double y = startY; y <= endY; y++)
                    {
                        if (prvIntY > -1 && toInt(y) - prvIntY > 1)
                        { scanY(parts, y - 0.5, 0, minX, maxX); }

                        scanY(parts, y, 0, minX, maxX); //毎回計算
                        prvY = y;
                        prvIntY = toInt(y);
                    }
                    if (toInt(prvY) < toInt(endY)) { scanY(parts, endY, 0, minX, maxX); } //ラインスタックチェック
                }
                i++;
                if (i >= ScanData.PolySet_Count) { break; }
            }
            return;
        }


        protected virtual void scanY(PartPolyForScan poly, double y, short posY, double minX, double maxX)
        {
            ChangeY(toInt(y));

            int i = 0;
            if (poly.Lines_Count < 1) { return; }
            foreach (PartLinesForScan lines in poly.Lines)
            {
                scanOneLine(lines, y, posY, minX, maxX);

                i++;
                if (i >= poly.Lines_Count) { break; }
            }
        }


        protected virtual void scanOneLine(PartLinesForScan lines, double y, short posY, double minX, double maxX)
        {
            //スキャンのメインソース
            double x0, x1;

            //左右坐標を厳密に計算
            x0 = Geometry.GetPointXOnLineFunction(lines.Line1.FX, y);
            x1 = Geometry.GetPointXOnLineFunction(lines.Line2.FX, y);

            // The run is dropped when CGCulc.TestAreaAB reports false for the X window against x0
            // to x1 widened by 0.4999.
            if (CGCulc.TestAreaAB(minX, maxX, x0, x1 + 0.4999) == false) { return; }

            //スキャンエリアにはみ出ないよう補正
            if (x0 < minX) { x0 = minX; }
            // Clamping happens after the test, so a run that only partly overlaps the window is
            // cut down to it rather than dropped.
            if (x1 > maxX) { x1 = maxX; }

            //設定されたプロパティに従ってスキャン
            scanX(x0, x1);
        }



        /// <summary>
        /// スキャンの下挟み込みメソッド
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="x1"></param>
        protected virtual void scanX(double x0, double x1)
        {
            // Example in Round mode: x0 0.3 and x1 2.8 give x2 2 and x3 3, so the span 0 to 2 is
            // reported, then column 3 on its own.
            int x2 = toInt(x0 + Math.Truncate(x1 - x0)); //左
            // Example in Floor mode: x0 0.5 and x1 2.2 give x2 = toInt(1.5) = 1 and x3 = 2, so the
            // span 0 to 1 is reported, then column 2 alone.
            int x3 = toInt(x1); //右
            ChangeX(toInt(x0), x2, _ValueForScan, _ValueForScan);

            //余る場合は右左と独立させた方法で描画
            if (x2 < x3)
            {
                //描画
                ChangeX(x3, x3, _ValueForScan, _ValueForScan);
            }
        }



        /// <summary>
        /// 指定座標のデータを取得する
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool Test(double x, double y)
        {
            // Without data, or with an empty set, no point is inside.
            if (ScanData == null) { return false; }

            double x0, x1;

            int i = 0;
            if (ScanData.PolySet_Count < 1) { return false; }
            foreach (PartPolyForScan poly in ScanData.PolySet)
            {
                if ((poly.StartY <= y) && (y <= poly.EndY))
                {
                    //エリアに収まっているなら
                    //ポリゴン内かテストする
                    int j = 0;
                    foreach (PartLinesForScan lines in poly.Lines)
                    {

                        x0 = Geometry.GetPointXOnLineFunction(lines.Line1.FX, y);
                        x1 = Geometry.GetPointXOnLineFunction(lines.Line2.FX, y);

                        // The comparison uses the exact edge values with no rounding, so a point
                        // is inside when it lies between the edges of any pair in any part whose Y
                        // range contains it.
                        if ((x0 <= x) && (x <= x1))
                        {
                            return true;
                        }
                        j++;
                        if (j >= poly.Lines_Count) { break; }
                    }
                }
                i++;
                if (i >= ScanData.PolySet_Count) { break; }
            }
            return false;
        }



        /// <summary>
        /// Returns the same shared instance whatever x and y are, and it is also the object handed
        /// to ChangeX.
        /// </summary>
        public virtual ScanValue GetValue(double x, double y)
        {
            return _ValueForScan;
        }



        protected int toIntFloor(double value)
        {
            return Convert.ToInt32(Math.Floor(value));
        }
        protected int toIntRound(double value)
        {
            // AwayFromZero sends midpoints outward, so 2.5 gives 3 and -2.5 gives -3.
            // Convert.ToInt32 throws OverflowException for results outside the int range.
            return Convert.ToInt32(Math.Round(value, MidpointRounding.AwayFromZero));
        }
        protected int toIntCeiling(double value)
        {
            return Convert.ToInt32(Math.Ceiling(value));
        }



        protected delegate int ConvertToInt(double value);

        public enum ToIntMode
        {
            Floor,
            Round,
            Ceiling
        }



        protected double getMaxForIntFloor(double value)
        {
            return toIntFloor(value) + 0.9999;
        }
        protected double getMaxForIntRound(double value)
        {
            return toIntRound(value) + 0.4999;
        }
        protected double getMaxForIntCeiling(double value)
        {
            return toIntCeiling(value); //こっちは何もしない
        }

        protected delegate double GetMaxForIntDG(double value);



        protected void changeY_Non(int y) { }
        protected void changeX_Non(int x0, int x1, ScanValue value0, ScanValue value1) { }



        /// <summary>
        /// A plain holder of nine double fields with no behaviour of its own.
        /// </summary>
        protected class InnerScanValue
        {
            public double Z;
            public double HsX;
            public double HsY;
            public double HsZ;
            public double CrR;
            public double CrG;
            public double CrB;
            public double TxX;
            public double TxY;
        }
    }
}
