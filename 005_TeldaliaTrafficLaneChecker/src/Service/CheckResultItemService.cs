/*
 * Maps each check result item request onto a single PseudoDatabase builder and returns that
 * builder's result unchanged: insert, select by id, select one run's items, update, and delete by
 * id.
 */
using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.PseudoDatabase;
using System.Collections.Generic;

namespace Teldalia.TrafficLane.Checker.Service
{
    /// <summary>
    /// 診断結果の詳細 (the checked areas of a run) over PseudoDatabase.
    /// </summary>
    public class CheckResultItemService
    {
        public CreatedResponse Post(CheckResultItemCreateRequest request)
        {
            return new InsertBuilder<CheckResultItem>(request).Execute();
        }

        public CheckResultItem Get(CheckResultItemRequest request)
        {
            return new SelectBuilder<CheckResultItem>(request.Id).ExecuteSingle();
        }

        public IEnumerable<CheckResultItem> Get(CheckResultItemsRequest request)
        {
            // Returns only the items whose CheckResultId equals the requested run's id.
            return new SelectBuilder<CheckResultItem>().Where(x => x.CheckResultId == request.CheckResultId).Execute();
        }

        public UpdatedResponse Put(CheckResultItemUpdateRequest request)
        {
            // The request object itself is handed to the builder as the source of the values to
            // write.
            return new UpdateBuilder<CheckResultItem>(request).Execute();
        }

        public DeletedResponse Delete(CheckResultItemDeleteRequest request)
        {
            return new DeleteBuilder<CheckResultItem>(request.Id).Execute();
        }
    }
}
