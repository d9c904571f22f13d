using System;
using Teldalia.Utility.Location;
using Xunit;

namespace TeldaliaTrafficLane.Tests
{
    public class MarkerTests
    {
        [Theory]
        [InlineData(35.681236)]
        [InlineData(-139.767125)]
        public void GeoLocationRoundTripsThroughGpsRationals(double location)
        {
            var values = Marker.GetGpsValuesFromGeoLocation(location);

            Assert.Equal(Math.Floor(Math.Abs(location)), Marker.NormalizeGpsValue(values[0]));
            Assert.Equal(Math.Abs(location), Marker.GetGeoLocationFromGpsValue(values).Value, 6);
        }

        [Fact]
        public void PackedSecondsKeepSixDecimals()
        {
            Assert.Equal(12.345678, Marker.NormalizeGpsValue(Marker.GetGpsSecondsFromGeoSeconds(12345678)), 6);
        }

        [Fact]
        public void NullOrWrongLengthGivesNull()
        {
            Assert.Null(Marker.GetGeoLocationFromGpsValue(null));
            Assert.Null(Marker.GetGeoLocationFromGpsValue(new ulong[2]));
        }
    }
}
