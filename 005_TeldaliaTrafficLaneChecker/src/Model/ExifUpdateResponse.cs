/*
 * Reply type of ExifUpdateRequest, holding a memory stream, image metadata and a JPEG encoder;
 * Memory only reads and writes its backing field.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Model {
    public class ExifUpdateResponse {
        private MemoryStream memory;

        public MemoryStream Memory {
            get { return memory; }
            set { memory = value; }
        }

        public ImageMetadata Metadata { get; set; }

        public JpegBitmapEncoder Encoder { get; set; }
    }
}
