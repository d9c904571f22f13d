using Teldalia.TrafficLane.Checker.Model;
using Teldalia.TrafficLane.Checker.PseudoDatabase;
using Teldalia.Utility.IO.Serializers;
using System.Collections.Generic;
using System.Linq;

namespace Teldalia.TrafficLane.Checker.Service
{
    /// <summary>
    /// 診断結果の履歴: a run's items with their IsDeleted state, written to a binary file and read
    /// back into the history list.
    /// </summary>
    public class CheckResultItemHistService
    {
        public CheckResultItemHistSaveResponse Put(CheckResultItemHistSaveRequest request)
        {
            var items = new SelectBuilder<CheckResultItem>().Where(x => x.CheckResultId == request.CheckResultId).Execute();
            BinarySerializer.Save(items.Select(ToHist).ToList(), request.FilePath);
            return new CheckResultItemHistSaveResponse();
        }

        public CheckResultItemHistLoadResponse Post(CheckResultItemHistLoadRequest request)
        {
            foreach (var hist in BinarySerializer.Load<List<CheckResultItemHist>>(request.FilePath) ?? new List<CheckResultItemHist>())
            {
                new InsertBuilder<CheckResultItemHist>(hist).Execute();
            }
            return new CheckResultItemHistLoadResponse();
        }

        /// <summary>
        /// Copies the item's values, keeping its CheckResultItemId; the history key is given on insert.
        /// </summary>
        private static CheckResultItemHist ToHist(CheckResultItem item)
        {
            var hist = new CheckResultItemHist { IsDeleted = item.IsToDelete };
            foreach (var property in typeof(CheckResultItem).GetProperties().Where(x => x.CanWrite && x.Name != nameof(IHasIntegerKey.IntegerKey)))
            {
                property.SetValue(hist, property.GetValue(item));
            }
            return hist;
        }
    }
}
