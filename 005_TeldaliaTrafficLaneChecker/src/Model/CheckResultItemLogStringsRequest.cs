/*
 * Asks for a sequence of strings for one CheckResultId.
 */
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class CheckResultItemLogStringsRequest : IReturn<IEnumerable<string>>
    {
        public int CheckResultId { get; set; }
    }
}
