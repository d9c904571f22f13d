using System;

namespace Teldalia.TrafficLane.Checker.Model
{
    /// <summary>
    /// A point that converts to both an OpenCvSharp point and a System.Drawing point.
    /// </summary>
    [Serializable]
    public class CompatiblePoint
    {
        public CompatiblePoint(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public int X { get; }

        public int Y { get; }

        public OpenCvSharp.Point CvPoint => new OpenCvSharp.Point(this.X, this.Y);

        public System.Drawing.Point SystemPoint => new System.Drawing.Point(this.X, this.Y);
    }
}
