/*
 * Maps each check run request onto a single PseudoDatabase builder and returns that builder's
 * result unchanged: insert, select by id, select all, update, and delete by id.
 */
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.PseudoDatabase;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Service
{
    /// <summary>
    /// 診断結果 (one check run) over PseudoDatabase.
    /// </summary>
    public class CheckResultService
    {
        public CreatedResponse Post(CheckResultCreateRequest request)
        {
            // The request object itself is passed as the values of the new run.
            return new InsertBuilder<CheckResult>(request).Execute();
        }

        public CheckResult Get(CheckResultRequest request)
        {
            return new SelectBuilder<CheckResult>(request.Id).ExecuteSingle();
        }

        public IEnumerable<CheckResult> Get(CheckResultsRequest request)
        {
            // No filter, so every stored run is returned.
            return new SelectBuilder<CheckResult>().Execute();
        }

        public UpdatedResponse Put(CheckResultUpdateRequest request)
        {
            return new UpdateBuilder<CheckResult>(request).Execute();
        }

        public DeletedResponse Delete(CheckResultDeleteRequest request)
        {
            return new DeleteBuilder<CheckResult>(request.Id).Execute();
        }
    }
}
