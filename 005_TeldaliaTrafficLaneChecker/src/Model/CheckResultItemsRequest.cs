/*
 * Asks for the CheckResultItem sequence of one CheckResultId.
 */
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemsRequest : IReturn<IEnumerable<CheckResultItem>>
    {
        public int CheckResultId { get; set; }
    }
}
