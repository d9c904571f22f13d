/*
 * Request naming a file path and a CheckResultId, typed through IReturn to a response with no
 * fields.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemHistSaveRequest : IReturn<CheckResultItemHistSaveResponse>
    {
        public string FilePath { get; set; }

        public int CheckResultId { get; set; }

    }

    public class CheckResultItemHistSaveResponse
    {
    }
}
