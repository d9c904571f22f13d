/*
 * Carries a bitmap frame with a nullable rating, a dynamically typed comment and a GeoTag; its
 * reply type is ExifUpdateResponse.
 */
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Model {
    public class ExifUpdateRequest : IReturn<ExifUpdateResponse> {
        public BitmapFrame BitmapFrame { get; set; }

        public int? Rating { get; set; }

        public dynamic Comment { get; set; }

        public GeoTag GeoTag { get; set; }
    }
}
