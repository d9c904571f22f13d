/*
 * Names a log file path and gets back a response holding a CheckResultId.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemFromLogRequest : IReturn<CheckResultItemFromLogResponse>
    {
        public string LogFilePath { get; set; }
    }
    public class CheckResultItemFromLogResponse
    {
        public int CheckResultId { get; set; }
    }
}
