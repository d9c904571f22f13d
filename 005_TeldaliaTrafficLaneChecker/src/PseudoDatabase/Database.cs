/*
 * Holds the three entity lists used as tables; Builder finds each by its exact IList<T> field
 * type, so each entity type may have only one such field.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.PseudoDatabase
{
    public static class Database
    {
        public static readonly IList<CheckResult> RcCheckResult = new List<CheckResult>();
        public static readonly IList<CheckResultItem> RcCheckResultItem = new List<CheckResultItem>();
        public static readonly IList<CheckResultItemHist> RcCheckResultItemHist = new List<CheckResultItemHist>();
    }
}
