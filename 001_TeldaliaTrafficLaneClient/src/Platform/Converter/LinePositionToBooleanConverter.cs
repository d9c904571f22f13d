/*
 * Binds a LinePosition value to a boolean through EnumConverter.
 */
using Teldalia.TrafficLane.Checker.Model.Enum;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class LinePositionToBooleanConverter : EnumConverter<LinePosition>
    {
    }
}
