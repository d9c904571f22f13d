/*
 * Reply type of ExifCopyRequest, holding one bitmap frame.
 */
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Model {
    public class ExifCopyResponse {
        public BitmapFrame CopiedFrame { get; set; }
    }
}
