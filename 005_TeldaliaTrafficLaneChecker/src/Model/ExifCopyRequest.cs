/*
 * Pairs a source and a destination bitmap frame in a request whose reply type is ExifCopyResponse.
 */
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Model {
    public class ExifCopyRequest : IReturn<ExifCopyResponse> {
        public BitmapFrame SourceFrame { get; set; }

        public BitmapFrame DestinationFrame { get; set; }
    }
}
