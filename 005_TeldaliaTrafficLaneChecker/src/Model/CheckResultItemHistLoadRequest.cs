/*
 * Request carrying one file path, typed through IReturn to a response that has no fields.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemHistLoadRequest : IReturn<CheckResultItemHistLoadResponse>
    {
        public string FilePath { get; set; }
    }

    public class CheckResultItemHistLoadResponse
    {
    }
}
