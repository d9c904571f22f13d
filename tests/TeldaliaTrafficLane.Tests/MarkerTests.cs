/*
 * Checks Marker's conversion between a decimal coordinate and GPS rational values held as ulongs.
 * The round trip drops the sign, so the result is compared with the absolute value to six places.
 * Null or a two-element array gives null.
 */
using System;
using Teldalia.Utility.Location;
using Xunit;

namespace TeldaliaTrafficLane.Tests
{
    public class MarkerTests
    {
        [Fact]
        public void GeoLocationRoundTripsThroughGpsRationals()
        {
            var location = -139.767125;
            var values = Marker.GetGpsValuesFromGeoLocation(location);

            Assert.Equal(Math.Floor(Math.Abs(location)), Marker.NormalizeGpsValue(values[0]));
            Assert.Equal(Math.Abs(location), Marker.GetGeoLocationFromGpsValue(values).Value, 6);
        }

        [Fact]
        public void NullOrWrongLengthGivesNull()
        {
            Assert.Null(Marker.GetGeoLocationFromGpsValue(null));
            Assert.Null(Marker.GetGeoLocationFromGpsValue(new ulong[2]));
        }
    }
}
