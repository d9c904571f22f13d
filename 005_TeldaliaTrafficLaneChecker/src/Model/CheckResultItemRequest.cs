/*
 * Asks for one CheckResultItem by Id, returned as the entity.
 */
namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemRequest : IReturn<CheckResultItem>
    {
        public int Id { get; set; }
    }
}
