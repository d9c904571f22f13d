/*
 * Finds the two boundary lines of a lane marking inside a matched rectangle of a search image and
 * draws them onto the cropped image and a contour image. Run crops and Otsu-binarizes the region
 * and passes it to the injected contour finder. It then runs probabilistic Hough detection with a
 * growing maximum gap until at least two lines pass the angle criterion and can be extended across
 * the rectangle, or until the gap passes 10. If detection does not yield exactly two lines, the
 * contour's west and east edges are used instead; otherwise the detected pair is widened with the
 * contour corners. AdjustLine can then shift one line so that the pair's perpendicular spacing
 * matches the reference lines chosen by GetParameter. GetLineInformation and GetLinePoint hold the
 * shared rules, per LinePosition, for which line is upper or lower and which endpoint is top,
 * bottom, west or east.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.Model.Enum;
using OpenCvSharp;
using Teldalia.TrafficLane.Checker.Extension;

namespace Teldalia.TrafficLane.Checker.Detection
{
    /// <summary>
    /// Holds no mutable instance state, only the static reference table and the injected contour
    /// finder, so each Run works on its own locals.
    /// </summary>
    public class HoughLiningManager : IHoughLiningManager
    {
        /// <summary>
        /// 線分を描画する最小の角度
        /// </summary>
        private const double MinimumAngle = 30;

        /// <summary>
        /// 線分を描画する最大の角度
        /// </summary>
        private const double MaximumAngle = 60;

        /// <summary>
        /// 半円の角度
        /// </summary>
        private const double SemicircleAngle = 180;

        /// <summary>
        /// 線分を描画する最小・最大の角度の誤差
        /// </summary>
        private const double AngleOffset = 0.2617993877991494;

        /// <summary>
        /// 白杖の正方形の一辺の長さ
        /// </summary>
        private const int SquareSideLength = 100;

        /// <summary>
        /// 二等辺三角形の、正方形の一辺に対する他の辺の割合
        /// </summary>
        private const double TriangleSideLengthRatio = 0.8;

        /// <summary>
        /// 各ポジションの条件と基準となる線分
        /// </summary>
        private static readonly IDictionary<LinePosition?, Tuple<Criterion, LineSegmentPoint, LineSegmentPoint>> PositionParamConverter = new Dictionary<LinePosition?, Tuple<Criterion, LineSegmentPoint, LineSegmentPoint>>()
        {
            { 
                LinePosition.Left, 
                new Tuple<Criterion, LineSegmentPoint, LineSegmentPoint>(
                    new Criterion()
                    {
                        Maximum = -0.5235987755982988,
                        Minimum = -1.0471975511965976,
                        Mode = ComparisonMode.GtMinAndLtMax
                    },
                    new LineSegmentPoint(
                        new Point(SquareSideLength * TriangleSideLengthRatio, 0),
                        new Point(0, SquareSideLength * TriangleSideLengthRatio)),
                    new LineSegmentPoint(
                         new Point(SquareSideLength, SquareSideLength * (1 - TriangleSideLengthRatio)),
                         new Point(SquareSideLength * (1 - TriangleSideLengthRatio), SquareSideLength)))
            },
            { 
                LinePosition.Right,
                new Tuple<Criterion, LineSegmentPoint, LineSegmentPoint>(
                    new Criterion()
                    {
                        Maximum = 1.0471975511965976,
                        Minimum = 0.5235987755982988,
                        Mode = ComparisonMode.GtMinAndLtMax
                    },
                    new LineSegmentPoint(
                        new Point(SquareSideLength * (1 - TriangleSideLengthRatio), 0),
                        new Point(SquareSideLength, SquareSideLength * TriangleSideLengthRatio)),
                    new LineSegmentPoint(
                         new Point(0, SquareSideLength * (1 - TriangleSideLengthRatio)),
                         new Point(SquareSideLength * TriangleSideLengthRatio, SquareSideLength)))
            }
        };

        /// <summary>
        /// 輪郭抽出サービス
        /// </summary>
        private readonly IContoursFindingManager coutoursFindingManager;

        /// <summary>
        /// 二値化画像ハフ変換クラスを初期化する。
        /// </summary>
        public HoughLiningManager(IContoursFindingManager coutoursFindingManager)
        {
            // Stored as given; Run calls it once per call to get the contour image and its four
            // corner vertices.
            this.coutoursFindingManager = coutoursFindingManager;
        }

        #region インタフェースメソッド

        /// <summary>
        /// パラメータをもとに指定した画像を二値化し、ラベリング化する。
        /// </summary>
        /// <param name="request">二値化画像ハフ変換パラメータ</param>
        /// <returns>二値化画像ハフ変換レスポンス</returns>
        public HoughLiningResponse Run(HoughLiningRequest request)
        {

            // GetParameter returns null when PicksLongestLines is set, so criterion, coreLine and
            // complementLine are all null: every angle passes the filter, and AdjustLine returns
            // without changes.
            var parameter = GetParameter(request);
            // Position selects the rectangle edges, endpoint rules and corner comparisons used
            // throughout; only Left and Right are handled, and any other value throws further
            // down.
            var position = request.Option.Position;

            // Clone copies the region of interest into its own buffer, so the result lines drawn
            // later do not write into request.SearchImage.Source.
            var matchedImage = new Mat(request.SearchImage.Source, request.MatchedRectangle).Clone();
            var criterion = parameter?.Item1;
            var coreLine = parameter?.Item2;
            var complementLine = parameter?.Item3;

            // The binary image is disposed when this block ends, while matchedImage and the
            // contour image leave through the response.
            using (var binaryImage = this.GetBinaryImage(matchedImage))
            {
                // 輪郭を抽出する
                var contoursFindingResponse = this.coutoursFindingManager.Run(
                    new ContoursFindingRequest()
                    {
                        BinaryImage = binaryImage,
                        Option = request.Option
                    });

                // 土台となる画像作成
                var contourDrawnImage = contoursFindingResponse.ContoursDrawnImage;

                // 画像操作で優先的に参照する直線
                var matchedLines = new List<LineSegmentPoint>();

                // ハフ変換による直線検出
                for (var threshold = 0.0; threshold <= 10; threshold += 0.5)
                {
                    // 長い順にソート
                    var houghLines = contourDrawnImage.HoughLinesP(
                        1,
                        Math.PI / SemicircleAngle,
                        60,
                        request.MatchedRectangle.Height * Math.Sqrt(2) / 2,
                        threshold).OrderByDescending(x => x.Length());

                    // 優先的に参照する直線を初期化
                    matchedLines.Clear();

                    // 直線は優先度にそって取得
                    foreach (var houghLine in houghLines)
                    {
                        // 線分の角度が条件に合致しているか
                        var angle = this.GetLineAngle(houghLine);
                        // Each pass calls HoughLinesP with 1-pixel and 1-degree resolution, 60
                        // votes, and a minimum length of the rectangle height divided by √2
                        // (height 100 gives about 70.7 pixels). The loop variable is the maximum
                        // gap, so passes from 0 to 10 in steps of 0.5 tolerate ever larger breaks.
                        // A null criterion accepts every angle.
                        if (!(criterion?.Matches(angle) ?? true))
                        {
                            continue;
                        }

                        // 直線が画像矩形領域と交差しているか
                        var intersectionLine = this.GetRectangleIntersection(houghLine, matchedImage.Width, matchedImage.Height, position);

                        // 交点の検出に成功したら結果に格納
                        if (intersectionLine != null)
                        {
                            // The stored line is the segment's infinite line clipped to the
                            // rectangle borders, so it runs border to border instead of keeping
                            // the Hough endpoints; a line that does not cross one edge from each
                            // border group is dropped.
                            matchedLines.Add(intersectionLine.Value);
                        }
                    }

                    // 検出が出来たら閾値を細かくするのをやめる
                    if (matchedLines.Count >= 2)
                    {
                        // 最長2本のみの取得の場合
                        if (request.PicksLongestLines)
                        {
                            // The list is longest-first because of the OrderByDescending, so
                            // Take(2) keeps the two longest qualifying lines. Without
                            // PicksLongestLines all qualifying lines stay, and more than two makes
                            // GetLineInformation return null, which sends Run to the contour
                            // fallback.
                            matchedLines = matchedLines.Take(2).ToList();
                        }
                        // If no pass reaches two lines, matchedLines keeps the result of the last
                        // pass (gap 10), which can hold zero or one line.
                        break;
                    }
                }

                // The contour finder's four corners serve both as fallback edges and as candidates
                // to widen a detected pair.
                var vertex = contoursFindingResponse.Vertex;
                var northWest = vertex.NorthWest;
                var northEast = vertex.NorthEast;
                var southWest = vertex.SouthWest;
                var southEast = vertex.SouthEast;

                // 白杖によるラインが引かれた場合
                var lineInformation = GetLineInformation(matchedLines, position);

                // 線分がひとつも引かれなかった場合
                if (lineInformation == null)
                {
                    // 選択された画像矩形領域で取得された輪郭を比較する
                    var leftLine = GetRectangleIntersection(new LineSegmentPoint(northWest, southWest), matchedImage.Width, matchedImage.Height, position);
                    // The contour's west edge (NW–SW) and east edge (NE–SE) are extended across
                    // the rectangle the same way as Hough lines; either result can be null.
                    var rightLine = GetRectangleIntersection(new LineSegmentPoint(northEast, southEast), matchedImage.Width, matchedImage.Height, position);

                    // 二要素で線が引けた場合
                    if (leftLine != null && rightLine != null && leftLine.Value.IntersectedSegments(rightLine.Value))
                    {
                        // 上下が接続している場合

                        // 交点を取得
                        var upperIntersectPoint = GetLinePoint(leftLine.Value, true, position);
                        // Runs when IntersectedSegments reports the two extended edges as
                        // intersecting: each edge's top endpoint is kept and the bottom endpoints
                        // are taken crosswise.
                        var upperConnectPoint = GetLinePoint(rightLine.Value, true, position);
                        var lowerIntersectPoint = GetLinePoint(rightLine.Value, false, position);
                        var lowerConnectPoing = GetLinePoint(leftLine.Value, false, position);

                        // Each rebuilt line pairs one edge's top endpoint with the other edge's
                        // bottom endpoint.
                        leftLine = new LineSegmentPoint(upperIntersectPoint, lowerIntersectPoint);
                        rightLine = new LineSegmentPoint(upperConnectPoint, lowerConnectPoing);
                    }

                    // OfType<LineSegmentPoint> drops the null entries, so the fallback can yield
                    // two, one or no lines.
                    matchedLines = new List<LineSegmentPoint>(new[] { leftLine, rightLine }.OfType<LineSegmentPoint>());
                }
                else
                {
                    // 白杖が引かれた場合

                    var centralNorthWest = lineInformation.NorthWest;
                    var centralNorthEast = lineInformation.NorthEast;
                    var centralSouthWest = lineInformation.SouthWest;
                    var centeralSouthEast = lineInformation.SouthEast;

                    // Each corner of the detected pair is replaced by the contour corner when the
                    // contour lies further out, with a tie-break on the other axis, so the final
                    // pair spans both. Which way counts as out depends on the position.
                    switch (position)
                    {
                        case LinePosition.Left:
                            // Left: NW prefers smaller Y, then smaller X; NE larger X, then larger
                            // Y; SW smaller X, then smaller Y; SE larger Y, then larger X.
                            // Example: detected NW (40,5) and contour NW (30,5) share Y, 30 < 40,
                            // so the contour corner is taken.
                            if (northWest.Y < centralNorthWest.Y
                                || (northWest.Y == centralNorthWest.Y && northWest.X < centralNorthWest.X))
                            {
                                centralNorthWest = northWest;
                            }

                            if (northEast.X > centralNorthEast.X
                                || (northEast.X == centralNorthEast.X && northEast.Y > centralNorthEast.Y))
                            {
                                centralNorthEast = northEast;
                            }

                            if (southWest.X < centralSouthWest.X
                                || (southWest.X == centralSouthWest.X && southWest.Y < centralSouthWest.Y))
                            {
                                centralSouthWest = southWest;
                            }

                            if (southEast.Y > centeralSouthEast.Y
                                || (southEast.Y == centeralSouthEast.Y && southEast.X > centeralSouthEast.X))
                            {
                                centeralSouthEast = southEast;
                            }

                            break;
                        case LinePosition.Right:
                            // Right reverses the Y preferences: NW prefers larger Y, then smaller
                            // X; NE larger X, then smaller Y; SW smaller X, then larger Y; SE
                            // smaller Y, then larger X.
                            if (northWest.Y > centralNorthWest.Y
                                || (northWest.Y == centralNorthWest.Y && northWest.X < centralNorthWest.X))
                            {
                                centralNorthWest = northWest;
                            }

                            if (northEast.X > centralNorthEast.X
                                || (northEast.X == centralNorthEast.X && northEast.Y < centralNorthEast.Y))
                            {
                                centralNorthEast = northEast;
                            }

                            if (southWest.X < centralSouthWest.X
                                || (southWest.X == centralSouthWest.X && southWest.Y > centralSouthWest.Y))
                            {
                                centralSouthWest = southWest;
                            }

                            if (southEast.Y < centeralSouthEast.Y
                                || (southEast.Y == centeralSouthEast.Y && southEast.X > centeralSouthEast.X))
                            {
                                centeralSouthEast = southEast;
                            }

                            break;
                        default:
                            // Only Left and Right have corner rules.
                            throw new ArgumentOutOfRangeException("position", string.Format("Position: {0}", position));
                    }

                    // The pair is rebuilt from corners as NW–SW and NE–SE, replacing the Hough
                    // segments.
                    matchedLines = new List<LineSegmentPoint>
                    {
                        new LineSegmentPoint(centralNorthWest, centralSouthWest),
                        new LineSegmentPoint(centralNorthEast, centeralSouthEast)
                    };
                }

                // 参照線分に平行な線分に座標を調整する
                if (request.AdjustsLine)
                {
                    // The upper pass runs first and may replace one line, appending the new one at
                    // the end. The lower pass then works out the upper and lower roles again
                    // through GetLineInformation, so it adjusts the already-adjusted pair. If the
                    // first pass loses a line, the second returns early because two lines are
                    // required.
                    this.AdjustLine(matchedImage, coreLine, complementLine, matchedLines, request.MatchedRectangle, request.OriginalMatchedRectangle, true, position);
                    this.AdjustLine(matchedImage, coreLine, complementLine, matchedLines, request.MatchedRectangle, request.OriginalMatchedRectangle, false, position);
                }

                // Drawn after any adjustment: orange with thickness 2 on the colour crop and gray
                // on the contour image, both changed in place.
                foreach (var matchedLine in matchedLines)
                {
                    // 結果画像にラインを引く
                    matchedImage.Line(matchedLine.P1, matchedLine.P2, Scalar.Orange, 2, LineTypes.Link8, 0);
                    contourDrawnImage.Line(matchedLine.P1, matchedLine.P2, Scalar.Gray, 2, LineTypes.Link8, 0);
                }

                // The lambdas return these same Mat instances, so the response carries the drawn
                // images themselves.
                return new HoughLiningResponse()
                {
                    LinedImage = new TrafficLaneImage(() => matchedImage),
                    BinaryImage = new TrafficLaneImage(() => contourDrawnImage),
                    Lines = matchedLines
                };
            }
        }

        #endregion

        #region privateメソッド

        /// <summary>
        /// 線分の角度を計算する
        /// </summary>
        /// <param name="line">計算する対象の線分</param>
        /// <returns>線分の角度</returns>
        private double GetLineAngle(LineSegmentPoint line)
        {
            // The angle is atan(dy/dx) with endpoints in either order, so direction is ignored and
            // results lie from -π/2 to π/2. Because image Y grows downward, a line rising to the
            // right is negative: (80,0)-(0,80) gives atan(-80/80) = -π/4. A vertical line gives
            // ±π/2 through division by zero, and a zero-length line gives NaN.
            var xDif = line.P1.X - line.P2.X;
            return Math.Atan((double)(line.P1.Y - line.P2.Y) / xDif);
        }

        /// <summary>
        /// パラメータを取得する
        /// </summary>
        /// <param name="request">ハフ変換パラメータ</param>
        /// <returns>条件と線分のタプル。条件から外れる角度でも画像矩形領域と接している線分なら描画対象となる。</returns>
        private Tuple<Criterion, LineSegmentPoint, LineSegmentPoint> GetParameter(HoughLiningRequest request)
        {
            // 最長で２本取得の場合にはnullを返す
            if (request.PicksLongestLines)
            {
                // Null here makes Run skip both the angle filter and AdjustLine.
                return null;
            }

            // When the caller supplies exactly two base lines, their angles and endpoints become
            // the criterion and the reference pair.
            var baseParam = this.GetLineInformation(request.BaseLines, request.Option.Position);

            // パラメータが選択できたら
            if (baseParam != null)
            {
                var upperLine = baseParam.UpperLine;
                var lowerLine = baseParam.LowerLine;

                var upperLineAngle = this.GetLineAngle(upperLine);
                var lowerLineAngle = this.GetLineAngle(lowerLine);

                // The window spans both base angles widened by AngleOffset (0.2618 rad, 15°) on
                // each side; angles -0.7 and -0.8 give min -1.0618 and max -0.4382.
                var maximum = Math.Max(upperLineAngle + AngleOffset, lowerLineAngle + AngleOffset);
                var minimum = Math.Min(upperLineAngle - AngleOffset, lowerLineAngle - AngleOffset);

                // Item2 is the upper and Item3 the lower line as ordered by GetLineInformation;
                // Run later passes them to AdjustLine as coreLine and complementLine.
                return new Tuple<Criterion, LineSegmentPoint, LineSegmentPoint>(
                    new Criterion
                    {
                        Maximum = maximum,
                        Minimum = minimum,
                        Mode = ComparisonMode.GtMinAndLtMax
                    },
                    upperLine,
                    lowerLine);
            }

            // パラメータが選択できなかったら、あらかじめ選択した白線の位置に表示されるパラメータを選択する。
            var position = request.Option?.Position;
            // Left accepts angles between -π/3 and -π/6 (-60° to -30°) and uses as reference two
            // parallel diagonals of slope -1 in a 100-pixel square, (80,0)-(0,80) and one near
            // (100,20)-(20,100). Right mirrors this with positive angles and slope +1 diagonals.
            if (PositionParamConverter.ContainsKey(position))
            {
                // Returns the shared static tuple itself, not a copy.
                return PositionParamConverter[position];
            }

            // Positions outside the table throw.
            throw new ArgumentOutOfRangeException("Position", string.Format("Position: {0}", request.Option?.Position));
        }

        /// <summary>
        /// 白線と白杖によって引かれた四本の線分のうち、上部・下部のみ取得する。
        /// もし中央に線が引かれなかったら、nullになる
        /// </summary>
        /// <param name="lines">選択された白線と白杖によって引かれた線分</param>
        /// <param name="position">選択された白杖のポジション</param>
        /// <returns>上部・下部の線分</returns>
        private LineInformation GetLineInformation(IEnumerable<LineSegmentPoint> lines, LinePosition position)
        {
            // 選択された線分が矩形と一つの直線で交差していないか
            if (lines == null || lines.Count() != 2)
            {
                // Exactly two lines are needed: null, zero, one or three or more give null, which
                // callers treat as having no usable pair.
                return null;
            }

            // ラインと領域が複数個所交わらない状態しか想定しておらず、右か左で選び分けられない
            var returnValue = new LineInformation()
            {
                Position = position,
                UpperLine = lines.First(),
                LowerLine = lines.Last()
            };

            // Roles start from list order (first as upper, last as lower) and are corrected below.
            switch (position)
            {
                case LinePosition.Left:
                    // For Left, NW is the top of the upper line and NE the top of the lower line.
                    // The swap below ensures UpperLine owns the higher top endpoint, or on equal Y
                    // the one further left. Example: tops (30,0) and (10,0) share Y, 30 > 10, so
                    // they swap and NW becomes (10,0).
                    returnValue.NorthWest = this.GetLinePoint(returnValue.UpperLine, true, position);
                    returnValue.NorthEast = this.GetLinePoint(returnValue.LowerLine, true, position);

                    // 線分の割り当てが左右逆だったら交換する
                    if (returnValue.NorthWest.Y > returnValue.NorthEast.Y
                        || (returnValue.NorthWest.Y == returnValue.NorthEast.Y && returnValue.NorthWest.X > returnValue.NorthEast.X))
                    {
                        returnValue.UpperLine = returnValue.LowerLine;
                        // Reads lines.First() again because UpperLine was just overwritten.
                        returnValue.LowerLine = lines.First();

                        var swap = returnValue.NorthWest;
                        returnValue.NorthWest = returnValue.NorthEast;
                        returnValue.NorthEast = swap;
                    }

                    // Bottoms are taken after any swap so each corner comes from its line's own
                    // endpoints.
                    returnValue.SouthWest = this.GetLinePoint(returnValue.UpperLine, false, position);
                    returnValue.SouthEast = this.GetLinePoint(returnValue.LowerLine, false, position);
                    break;
                case LinePosition.Right:
                    // Right mirrors Left: NE comes from UpperLine and NW from LowerLine. After the
                    // swap UpperLine again owns the higher top endpoint, but on equal Y the one
                    // further right.
                    returnValue.NorthWest = this.GetLinePoint(returnValue.LowerLine, true, position);
                    returnValue.NorthEast = this.GetLinePoint(returnValue.UpperLine, true, position);

                    // 線分の割り当てが左右逆だったら交換する
                    if (returnValue.NorthWest.Y < returnValue.NorthEast.Y
                        || (returnValue.NorthWest.Y == returnValue.NorthEast.Y && returnValue.NorthWest.X > returnValue.NorthEast.X))
                    {
                        returnValue.UpperLine = returnValue.LowerLine;
                        returnValue.LowerLine = lines.First();

                        var swap = returnValue.NorthWest;
                        returnValue.NorthWest = returnValue.NorthEast;
                        returnValue.NorthEast = swap;
                    }

                    returnValue.SouthWest = this.GetLinePoint(returnValue.LowerLine, false, position);
                    returnValue.SouthEast = this.GetLinePoint(returnValue.UpperLine, false, position);

                    break;
                default:
                    throw new ArgumentOutOfRangeException("position", string.Format("Position: {0}", position));
            }

            // When IntersectedSegments reports the lines crossing, only the bottom corners SW and
            // SE are exchanged; the lines themselves keep their roles.
            if (returnValue.UpperLine.IntersectedSegments(returnValue.LowerLine))
            {
                var swap = returnValue.SouthWest;
                returnValue.SouthWest = returnValue.SouthEast;
                returnValue.SouthEast = swap;
            }

            return returnValue;
        }

        /// <summary>
        /// OpenCVの描画ラインの調整
        /// </summary>
        /// <param name="matchedImage">描画対象画像</param>
        /// <param name="upperLine">白線の上側の線</param>
        /// <param name="lowerLine">白線の下側の線</param>
        /// <param name="matchedLines">白線を参考に引いた線</param>
        /// <param name="matchedRectangle">描画対象矩形</param>
        /// <param name="originalMatchedRectangle">元描画対象矩形</param>
        /// <param name="isUpper">描画位置が上部か</param>
        /// <param name="position">描画対象ラインの位置</param>
        /// <remarks>厳密には基準線に対する対象線の位置を調整している</remarks>
        private void AdjustLine(Mat matchedImage, LineSegmentPoint? upperLine, LineSegmentPoint? lowerLine, IList<LineSegmentPoint> matchedLines, Rect matchedRectangle, Rect? originalMatchedRectangle, bool isUpper, LinePosition position)
        {
            // 参照線分が選択できていない、または参照線分がひとつでしか引けていない場合は終了
            var lineInformation = this.GetLineInformation(matchedLines, position);
            // Also returns when matchedLines does not hold exactly two lines, for example after an
            // earlier pass removed one.
            if (upperLine == null || lowerLine == null || lineInformation == null)
            {
                return;
            }

            // 参照線分の位置情報を取得
            var upperLinePosition = this.GetLinePoint(upperLine.Value, isUpper, position);
            // The reference endpoints are taken at the end being adjusted: tops when isUpper is
            // true, bottoms otherwise.
            var lowerLinePosition = this.GetLinePoint(lowerLine.Value, isUpper, position);

            // 参照画像と対象画像の垂線の単位長さを計算
            var standardVerticalDistance = this.GetVerticalLineDistance(upperLine.Value, upperLinePosition, lowerLine.Value, lowerLinePosition)?.Length();

            // 矩形内の画像に引いた線分を参照し、左右の位置を計算する
            Point matchedNorthWestPoint;
            Point matchedSouthWestPoint;

            // In both positions this picks matchedNorthWestPoint on the matched upper line and
            // matchedSouthWestPoint on the matched lower line, pairing them with the reference
            // points above.
            switch (position)
            {
                case LinePosition.Left:
                    matchedNorthWestPoint = isUpper == true ? lineInformation.NorthWest : lineInformation.SouthWest;
                    matchedSouthWestPoint = isUpper == true ? lineInformation.NorthEast : lineInformation.SouthEast;
                    break;
                case LinePosition.Right:
                    matchedNorthWestPoint = isUpper == true ? lineInformation.NorthEast : lineInformation.SouthEast;
                    matchedSouthWestPoint = isUpper == true ? lineInformation.NorthWest : lineInformation.SouthWest;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("position", string.Format("Position: {0}", position));
            }

            var matchedUpperLine = lineInformation.UpperLine;
            var matchedLowerLine = lineInformation.LowerLine;
            // This is the perpendicular between the matched lines at the chosen end. It is null
            // when neither perpendicular foot lands within the other segment, and then no
            // adjustment happens.
            var matchedVerticalLine = this.GetVerticalLineDistance(matchedUpperLine, matchedNorthWestPoint, matchedLowerLine, matchedSouthWestPoint);
            var matchedVerticalDistance = matchedVerticalLine?.Length();

            // 矩形が上にずれていた場合の補正を行う。
            double? moveDistance = standardVerticalDistance;
            if (originalMatchedRectangle != null)
            {
                // With an original rectangle, the reference spacing is also measured at the
                // opposite end, to see how the spacing changes along the lines.
                var move = this.GetLinePoint(upperLine.Value, !isUpper, position);
                var fix = this.GetLinePoint(lowerLine.Value, !isUpper, position);
                var fixVerticalDistance = this.GetVerticalLineDistance(upperLine.Value, move, lowerLine.Value, fix)?.Length();

                // The change is signed per pass and kept only when positive, then expressed per
                // pixel of the original rectangle height.
                var fixRateSrc = !isUpper ? standardVerticalDistance - fixVerticalDistance : fixVerticalDistance - standardVerticalDistance;
                var fixRateDst = fixRateSrc > 0 ? fixRateSrc / originalMatchedRectangle.Value.Height : 0;

                // The rate is scaled by how far the original rectangle's Y lies from the current
                // one. Example, upper pass: standard 20, other end 30, height 100 gives rate 0.1;
                // original Y 50 against current Y 40 gives fixValue 1, so the target becomes 19.
                var fixValue = (originalMatchedRectangle.Value.Y - matchedRectangle.Y) * fixRateDst;
                moveDistance = standardVerticalDistance - fixValue;
            }

            // 白線画像を参考に補正を行うスクリプト:
            if (moveDistance != null && matchedVerticalDistance != null)
            {
                // Only widening happens: if the matched spacing already reaches the target, the
                // lines stay as they are.
                if (moveDistance.Value > matchedVerticalDistance.Value)
                {
                    // 垂線の角度を計算
                    // 比例計算：ルート(垂線補正距離^2 / (1 + (y2 - y1)^2 / (x2 - x1)^2))
                    var line = matchedVerticalLine.Value;

                    // These are the squared x and y extents of the matched perpendicular, which
                    // give the direction to shift along.
                    var xDifference = Math.Pow(line.P1.X - line.P2.X, 2);
                    var yDifference = Math.Pow(line.P1.Y - line.P2.Y, 2);

                    var x = 0.0;
                    var y = moveDistance.Value - matchedVerticalDistance.Value;
                    var yPlus = Math.Pow(y, 2);

                    if (xDifference > 0)
                    {
                        // This splits the missing distance d into components along the
                        // perpendicular: x² = d²·dx²/(dx²+dy²) and y² = d² − x². Example: d = 5
                        // with dx 3 and dy 4 gives x = 3, y = 4. When dx² is 0, x stays 0 and y =
                        // d.
                        x = yPlus / (1 + yDifference / xDifference);
                        y = Math.Sqrt(yPlus - x);
                        x = Math.Sqrt(x);
                    }

                    // Distances from each reference corner to its matched corner decide which line
                    // moves: the one whose corner is farther off, or the upper line on a tie.
                    var matchedUpperDistance = upperLinePosition.DistanceTo(matchedNorthWestPoint);
                    var matchedLowerDistance = lowerLinePosition.DistanceTo(matchedSouthWestPoint);

                    LineSegmentPoint basedLine;
                    Point moveBasedPoint;
                    if (matchedUpperDistance < matchedLowerDistance)
                    {
                        basedLine = matchedLowerLine;
                        moveBasedPoint = matchedSouthWestPoint;

                        // x and y are magnitudes up to here. For the lower line, x's sign follows
                        // isUpper and which half of the crop the lower corner lies in, and y stays
                        // positive.
                        if ((isUpper && matchedSouthWestPoint.X < matchedImage.Width / 2)
                            || (isUpper == false && matchedSouthWestPoint.X >= matchedImage.Width / 2))
                        {
                            x = -x;
                        }
                    }
                    else
                    {
                        basedLine = matchedUpperLine;
                        moveBasedPoint = matchedNorthWestPoint;

                        // For the upper line the half test on matchedSouthWestPoint is inverted
                        // for x's sign, and y is always negated.
                        if ((isUpper && matchedSouthWestPoint.X >= matchedImage.Width / 2)
                            || (isUpper == false && matchedSouthWestPoint.X < matchedImage.Width / 2))
                        {
                            x = -x;
                        }
                        y = -y;
                    }

                    // 距離をもとに線分を補正する
                    matchedLines.Remove(basedLine);
                    // The new line runs from the shifted corner to the moved line's opposite-end
                    // endpoint and is re-extended to the rectangle borders. The old line was
                    // removed just before, so a failed clip leaves matchedLines with one line.
                    var intersection = this.GetRectangleIntersection(
                                            new LineSegmentPoint(
                                                new Point(moveBasedPoint.X + x, moveBasedPoint.Y + y),
                                                this.GetLinePoint(basedLine, !isUpper, position)),
                                            matchedImage.Width,
                                            matchedImage.Height,
                                            position);

                    if (intersection != null)
                    {
                        // Appended at the end, so after adjustment the list order no longer says
                        // which line is upper.
                        matchedLines.Add(intersection.Value);
                    }
                }
            }
        }

        /// <summary>
        /// OpenCVの二値化画像の作成
        /// </summary>
        /// <param name="matchedImage">対象画像</param>
        /// <returns>OpenCVによる二値化画像</returns>
        private Mat GetBinaryImage(Mat matchedImage)
        {
            // 白線の色を白、それ以外の白線以外の部分を黒にして、トレースしやすくする
            using (var grayImage = matchedImage.CvtColor(ColorConversionCodes.BGR2GRAY))
            {
                // With the Otsu flag the threshold argument 0 is ignored and the level is computed
                // from the histogram; combined with the default binary type, pixels become 0 or
                // 255. The gray Mat is disposed, and the returned Mat belongs to the caller.
                return grayImage.Threshold(0, 255, ThresholdTypes.Otsu);
            }
        }

        /// <summary>
        /// 四角形のうち一対のみで構成する線分を取得する
        /// </summary>
        /// <param name="line">含まれているかそうか判定されるが、含まれていない線分</param>
        /// <param name="width">画像矩形領域の横幅</param>
        /// <param name="height">画像矩形領域の縦幅</param>
        /// <param name="position">線分の場所</param>
        /// <returns>線分</returns>
        private LineSegmentPoint? GetRectangleIntersection(LineSegmentPoint line, int width, int height, LinePosition position)
        {
            // Borders are split into two groups, and a line must hit one edge from each. For Left
            // the groups are top/right then left/bottom; for Right they are top/left then
            // right/bottom. Edges lie on x = width and y = height, and the corners are split so
            // the groups share no point.
            IEnumerable<LineSegmentPoint>[] searchLines;
            switch (position)
            {
                case LinePosition.Left:
                    searchLines = new IEnumerable<LineSegmentPoint>[]
                    {
                            new LineSegmentPoint[]
                            {
                                new LineSegmentPoint(new Point(0, 0), new Point(width - 1, 0)),
                                new LineSegmentPoint(new Point(width, 0), new Point(width, height - 1)),
                            },
                            new LineSegmentPoint[]
                            {
                                new LineSegmentPoint(new Point(0, 1), new Point(0, height)),
                                new LineSegmentPoint(new Point(1, height), new Point(width, height)),
                            }
                    };
                    break;
                case LinePosition.Right:
                    searchLines = new IEnumerable<LineSegmentPoint>[]
                    {
                            new LineSegmentPoint[]
                            {
                                new LineSegmentPoint(new Point(0, 0), new Point(width - 1, 0)),
                                new LineSegmentPoint(new Point(0, 1), new Point(0, height)),
                            },
                            new LineSegmentPoint[]
                            {
                                new LineSegmentPoint(new Point(width, 0), new Point(width, height - 1)),
                                new LineSegmentPoint(new Point(1, height), new Point(width, height)),
                            }
                    };
                    break;
                default:
                    throw new ArgumentOutOfRangeException("position", string.Format("Position: {0}", position));
            }

            var returnValue = new List<Point>();

            // 選択された白線の辺が線分と交差するか、線分を走査していく
            foreach (var searchLine in searchLines)
            {
                foreach (var edge in searchLine)
                {
                    // LineIntersection treats both as infinite lines, so Between must confirm the
                    // point lies within the edge; only the first edge hit in each group counts.
                    var intersectPoint = line.LineIntersection(edge);
                    if (this.Between(intersectPoint, edge))
                    {
                        returnValue.Add(intersectPoint.Value);
                        break;
                    }
                }

                // 線と交点が見つからなかったら終了
                if (!returnValue.Any())
                {
                    // Reached with no hit only after the first group; a missing hit in the second
                    // group leaves one point, and the final check returns null.
                    return null;
                }

                // 2つの交点で線が引けたら終了
                if (returnValue.Count == 2)
                {
                    // Two points can only be present after the second group, so this ends the scan
                    // there.
                    break;
                }
            }

            // 線を構成できなかったらnull、できたら線を返す
            return (returnValue.Count == 2)
                ? new LineSegmentPoint(returnValue[0], returnValue[1]) as LineSegmentPoint?
                : null;
        }

        /// <summary>
        /// 線分の距離を計算する
        /// </summary>
        /// <param name="source">計算元</param>
        /// <param name="target">計算先</param>
        /// <returns>線分の距離</returns>
        /// <remarks>x軸、y軸の差から合成座標の三角形を使って線分を算出する</remarks>
        private double GetLineDistance(LineSegmentPoint source, LineSegmentPoint target)
        {
            // Endpoints are compared pairwise P1 to P1 and P2 to P2, so order matters:
            // (0,0)-(10,0) against (10,0)-(0,0) scores 20.
            return source.P1.DistanceTo(target.P1) + source.P2.DistanceTo(target.P2);
        }

        /// <summary>
        /// 推測線分に近い線分をlinesから取得する
        /// </summary>
        /// <param name="matchedLines">線分の中から推測線分に近い線分</param>
        /// <param name="targetLine">推測線分</param>
        /// <returns>線分</returns>
        private LineSegmentPoint? GetApproxLine(IEnumerable<LineSegmentPoint> matchedLines, LineSegmentPoint? targetLine)
        {
            // A null target gives null; otherwise the line closest by GetLineDistance is returned,
            // and First throws InvalidOperationException on an empty sequence.
            if (targetLine == null)
            {
                return null;
            }

            return matchedLines
                    .OrderBy(x => this.GetLineDistance(x, targetLine.Value))
                    .First();
        }

        /// <summary>
        /// 2つの線分から垂線の交点間をつなげた線分を取得する。
        /// もしこの垂線への交点で垂直に線が交わらなかったらnullを返す
        /// </summary>
        /// <param name="sourceLine">垂線を引く元となる線分</param>
        /// <param name="sourcePoint">垂線のひかれた座標を受け取る座標</param>
        /// <param name="targetLine">受け取る元となる線分</param>
        /// <param name="targetPoint">この位置に垂線を引く</param>
        /// <returns>垂線の交点間がつながれた線分</returns>
        private LineSegmentPoint? GetVerticalLineDistance(LineSegmentPoint sourceLine, Point sourcePoint, LineSegmentPoint targetLine, Point targetPoint)
        {
            // The perpendicular through sourcePoint is tried first, then the one through
            // targetPoint. Each result runs from its start point to the foot on the other line, so
            // for parallel lines its length equals their spacing.
            foreach (var candidate in new[]
            {
                new
                {
                    VerticalLine = this.GetVerticalLine(sourceLine, sourcePoint),
                    Line = targetLine,
                    EnvelopPoint = sourcePoint
                },
                new
                {
                    VerticalLine = this.GetVerticalLine(targetLine, targetPoint),
                    Line = sourceLine,
                    EnvelopPoint = targetPoint
                }
            })
            {
                var intersectPoint = candidate.VerticalLine.LineIntersection(candidate.Line);
                // The foot must lie within the other segment's bounding box, not just on its
                // infinite line.
                if (this.Between(intersectPoint, candidate.Line))
                {
                    return new LineSegmentPoint(candidate.EnvelopPoint, intersectPoint.Value);
                }
            }

            // Neither perpendicular foot landed on the other segment.
            return null;
        }

        /// <summary>
        /// 任意の線に垂直な線を求める
        /// </summary>
        /// <param name="line">垂線を求める線の線分</param>
        /// <param name="point">垂線が出力される座標</param>
        /// <returns>垂線が出力される座標と、垂線の長さを伸ばした終点の線分</returns>
        private LineSegmentPoint GetVerticalLine(LineSegmentPoint line, Point point)
        {
            var xDif = line.P1.X - line.P2.X;
            var yDif = line.P1.Y - line.P2.Y;
            // The direction (dx, dy) is turned 90° into (-dy, dx), so the result has the line's
            // length. Example: line (0,0)-(10,0) gives xDif -10 and yDif 0, so the second point is
            // straight above the start at (px, py-10).
            return new LineSegmentPoint(point, new Point(point.X - yDif, point.Y + xDif));
        }

        /// <summary>
        /// ある点が2点間の線分に位置しているか
        /// </summary>
        /// <param name="point">包摂関係を調べる位置</param>
        /// <param name="line">基準となる線分</param>
        /// <returns>基準となる線分にその位置が含まれているか</returns>
        private bool Between(Point? point, LineSegmentPoint line)
        {
            var minX = Math.Min(line.P1.X, line.P2.X);
            var maxX = Math.Max(line.P1.X, line.P2.X);
            var minY = Math.Min(line.P1.Y, line.P2.Y);
            var maxY = Math.Max(line.P1.Y, line.P2.Y);
            // An inclusive bounding-box test. For a point already on the line's infinite
            // extension, this matches lying on the segment. A null point is false.
            return (point != null
                    && point.Value.X >= minX && point.Value.X <= maxX
                    && point.Value.Y >= minY && point.Value.Y <= maxY);
        }

        /// <summary>
        /// 線分の位置情報を取得する
        /// </summary>
        /// <param name="line">対象線分</param>
        /// <param name="isUpper">線上にある座標が天部か</param>
        /// <param name="position">対象線分の位置</param>
        /// <returns>線分の位置（上部・下部）</returns>
        private Point GetLinePoint(LineSegmentPoint line, bool isUpper, LinePosition position)
        {
            // 線を求められる場合

            // 線分対象を水平になるように補正する（垂直線は補正対象ではない）
            // 水平に求められる場合
            // この比較は垂直の場合の計算が入る分ちゃんと行わなければいけない
            // OpenCVの矩形はY座標を下ろさせない
            if (line.P1.Y < line.P2.Y)
            {
                // The endpoint with the smaller Y is upper, since image Y grows downward; isUpper
                // false picks the larger Y.
                if (!isUpper)
                {
                    return line.P2;
                }
                return line.P1;
            }

            if (line.P1.Y > line.P2.Y)
            {
                if (!isUpper)
                {
                    return line.P1;
                }
                return line.P2;
            }

            // 垂直に求められる場合
            switch (position)
            {
                // On a horizontal line, Left treats the larger-X endpoint as upper and the
                // smaller-X one as lower, matching Left lines that rise to the right; Right does
                // the reverse for lines rising to the left.
                case LinePosition.Left:
                    if (!isUpper)
                    {
                        if (line.P1.X >= line.P2.X)
                        {
                            return line.P2;
                        }
                        return line.P1;
                    }

                    if (line.P1.X >= line.P2.X)
                    {
                        return line.P1;
                    }
                    return line.P2;
                case LinePosition.Right:
                    if (!isUpper)
                    {
                        if (line.P1.X >= line.P2.X)
                        {
                            return line.P1;
                        }
                        return line.P2;
                    }

                    if (line.P1.X >= line.P2.X)
                    {
                        return line.P2;
                    }
                    return line.P1;
                default:
                    // Only Left and Right have endpoint rules.
                    throw new ArgumentOutOfRangeException("position", string.Format("Position: {0}", position));
            }
        }

        #endregion
    }
}
