/*
 * Works on the BitmapMetadata of WPF JPEG frames. Get reads the metadata and its GPS fields. The
 * copy Put attaches a clone of one frame's metadata to another frame. The update Put applies
 * rating, comment and GPS to a clone, re-encodes the frame's pixels, and returns an encoder built
 * with the new metadata, together with the stream behind it. Get tolerates a null frame, but the
 * update Put needs a frame, and the copy Put needs a destination frame.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.IO;
using System.Windows.Media.Imaging;

namespace Teldalia.TrafficLane.Checker.Service
{
    /// <summary>
    /// EXIF (BitmapMetadata) of JPEG frames: read, copy from one frame to another, and update.
    /// </summary>
    public class ExifService
    {
        public ExifResponse Get(ExifRequest request)
        {
            // The cast gives null for a null frame or for metadata that is not BitmapMetadata;
            // GeoTag is then null while the raw Metadata is still returned.
            var metadata = request.BitmapFrame?.Metadata as BitmapMetadata;
            return new ExifResponse
            {
                Metadata = request.BitmapFrame?.Metadata,
                GeoTag = metadata == null ? null : new GeoTag
                {
                    LatitudeRef = metadata.GetQuery(GeoTag.LatitudeRefQuery) as string,
                    Latitude = metadata.GetQuery(GeoTag.LatitudeQuery) as ulong[],
                    LongitudeRef = metadata.GetQuery(GeoTag.LongitudeRefQuery) as string,
                    Longitude = metadata.GetQuery(GeoTag.LongitudeQuery) as ulong[],
                    Altitude = metadata.GetQuery(GeoTag.AltitudeQuery) as ulong?,
                },
            };
        }

        public ExifCopyResponse Put(ExifCopyRequest request)
        {
            var destination = request.DestinationFrame;
            // Cloning gives a separate, modifiable copy, so the source frame's metadata is not
            // shared with the new frame.
            var metadata = (request.SourceFrame?.Metadata as BitmapMetadata)?.Clone();
            return new ExifCopyResponse
            {
                CopiedFrame = BitmapFrame.Create(destination, destination.Thumbnail, metadata, destination.ColorContexts),
            };
        }

        /// <summary>
        /// The frame is re-encoded into Memory and given the updated copy of its metadata; the
        /// encoder is returned unsaved, for the caller to save where it wants.
        /// </summary>
        public ExifUpdateResponse Put(ExifUpdateRequest request)
        {
            // Metadata decoded from a file is frozen in WPF, so a clone is edited instead. A frame
            // without metadata gets fresh JPEG metadata.
            var metadata = (request.BitmapFrame.Metadata as BitmapMetadata)?.Clone() ?? new BitmapMetadata("jpg");
            // Fields left null in the request leave the existing values untouched.
            if (request.Rating != null)
            {
                metadata.Rating = request.Rating.Value;
            }
            if (request.Comment != null)
            {
                metadata.Comment = request.Comment;
            }
            if (request.GeoTag != null)
            {
                metadata.SetQuery(GeoTag.LatitudeRefQuery, request.GeoTag.LatitudeRef);
                metadata.SetQuery(GeoTag.LatitudeQuery, request.GeoTag.Latitude);
                metadata.SetQuery(GeoTag.LongitudeRefQuery, request.GeoTag.LongitudeRef);
                metadata.SetQuery(GeoTag.LongitudeQuery, request.GeoTag.Longitude);
                if (request.GeoTag.Altitude != null)
                {
                    metadata.SetQuery(GeoTag.AltitudeQuery, request.GeoTag.Altitude.Value);
                }
            }

            // The stream is not disposed here; it is returned in the response, and the caller must
            // keep it alive while the encoder is used.
            var memory = new MemoryStream();
            var reencoder = new JpegBitmapEncoder();
            reencoder.Frames.Add(BitmapFrame.Create(request.BitmapFrame));
            reencoder.Save(memory);
            // The stream is rewound so that decoding starts at the first byte of the JPEG just
            // written.
            memory.Position = 0;
            var frame = BitmapFrame.Create(memory, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);

            var encoder = new JpegBitmapEncoder();
            // The final frame reuses the decoded pixels, thumbnail and colour contexts, and takes
            // the edited metadata.
            encoder.Frames.Add(BitmapFrame.Create(frame, frame.Thumbnail, metadata, frame.ColorContexts));
            return new ExifUpdateResponse
            {
                Memory = memory,
                Metadata = metadata,
                Encoder = encoder,
            };
        }
    }
}
