/*
 * Names by Id one check result item to delete.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemDeleteRequest : IReturn<DeletedResponse>
    {
        public int Id { get; set; }
    }
}
