/*
 * Wraps one bitmap frame in a request whose reply type is ExifResponse.
 */
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Model {
    public class ExifRequest : IReturn<ExifResponse> {
        public BitmapFrame BitmapFrame { get; set; }
    }
}
