/*
 * Holds GPS EXIF values together with the WPF metadata query paths that address each of them in a
 * JPEG.
 */
namespace Teldalia.TrafficLane.Checker.Model {
    public class GeoTag {
        /// <summary>
        /// Each query names a tag in the APP1 GPS sub-IFD by its EXIF tag number: 1 to 6 are
        /// latitude ref, latitude, longitude ref, longitude, altitude ref and altitude.
        /// </summary>
        public const string LatitudeRefQuery = "/app1/ifd/gps/subifd:{ulong=1}";

        public const string LatitudeQuery = "/app1/ifd/gps/subifd:{ulong=2}";

        public const string LongitudeRefQuery = "/app1/ifd/gps/subifd:{ulong=3}";

        public const string LongitudeQuery = "/app1/ifd/gps/subifd:{ulong=4}";

        public const string AltitudeRefQuery = "/app1/ifd/gps/subifd:{ulong=5}";

        public const string AltitudeQuery = "/app1/ifd/gps/subifd:{ulong=6}";

        public string LatitudeRef { get; set; }

        public ulong[] Latitude { get; set; }

        public string LongitudeRef { get; set; }

        public ulong[] Longitude { get; set; }

        /// <summary>
        /// Nullable, so a missing altitude is told apart from zero.
        /// </summary>
        public ulong? Altitude { get; set; }
    }
}
