/*
 * Reply type of ExifRequest, pairing WPF image metadata with a GeoTag.
 */
using System.Windows.Media;

namespace Teldalia.TrafficLane.Checker.Model {
    public class ExifResponse {
        public ImageMetadata Metadata { get; set; }

        public GeoTag GeoTag { get; set; }
    }
}
