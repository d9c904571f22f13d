/*
 * Converts between decimal-degree coordinates and degree/minute/second triples whose values each
 * pack a numerator in the first four bytes and a denominator in the last four. Encoding splits the
 * absolute value into three such parts, and decoding divides each one and sums them.
 */
using System;
using System.Linq;

namespace Teldalia.Utility.Location
{
    public static class Marker
    {
        public static double? GetGeoLocationFromGpsValue(ulong[] values)
        {
            // Anything other than exactly three parts yields null.
            if (values == null || values.Length != 3)
            {
                return null;
            }

            var degree = NormalizeGpsValue(values[0]);
            var minute = NormalizeGpsValue(values[1]);
            var second = NormalizeGpsValue(values[2]);

            return degree +
                   minute / 60 +
                   second / 3600;
        }

        public static ulong[] GetGpsValuesFromGeoLocation(
            double location
            )
        {
            // The sign is dropped, so the result never carries hemisphere.
            location = Math.Abs(location);

            var degree = Math.Floor(location);
            location = location - degree;
            var minute = Math.Floor(location * 60);

            location = location - minute / 60;
            // Seconds are kept in millionths; for example, 12.5 gives 12 degrees, 30 minutes and
            // 0.
            var second = Math.Round(location * 3600 * 1000000);

            return new[]
            {
                Convert.ToUInt64(degree + 0x100000000),
                Convert.ToUInt64(minute + 0x100000000),
                GetGpsSecondsFromGeoSeconds(second)
            };
        }

        public static ulong GetGpsSecondsFromGeoSeconds(double seconds)
        {
            var lsbBytes = BitConverter.GetBytes((int)seconds);
            var msbBytes = BitConverter.GetBytes(1000000);
            var array = lsbBytes.Concat(msbBytes).ToArray();

            return BitConverter.ToUInt64(array, 0);
        }

        public static double NormalizeGpsValue(ulong value)
        {
            var bytes = BitConverter.GetBytes(value);

            var dividend = BitConverter.ToInt32(bytes, 0);
            var divisor = BitConverter.ToInt32(bytes, 4);

            // Multiplying by 1.0 forces double division, so a zero divisor gives infinity or NaN
            // instead of throwing.
            return 1.0 * dividend / divisor;
        }
    }
}
