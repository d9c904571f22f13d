/*
 * Binds a CalculateExfoliationResult value to a boolean through EnumConverter.
 */
using Teldalia.TrafficLane.Client.Platform.Converter.Enum;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class CalculateExfoliationResultToBooleanConverter : EnumConverter<CalculateExfoliationResult>
    {
    }
}
