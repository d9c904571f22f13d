/*
 * Removes matching entities from their static list: the optional id becomes an IntegerKey filter,
 * and Execute filters through the base class, removes each match and returns an empty
 * DeletedResponse.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.Collections.Generic;
using System.Linq;

namespace Teldalia.TrafficLane.Checker.PseudoDatabase
{
    public class DeleteBuilder<T> : Builder<T, DeletedResponse> where T : IHasIntegerKey

    {
        public DeleteBuilder(int? id = null)
            : base()
        {
            this.WaitBusy();
            // With no id and no later Where or Or, no predicate applies and Execute removes every
            // entity in the list.
            if (id != null)
                this.Where(x => x.IntegerKey == id);
        }

        public override DeletedResponse Execute()
        {
            this.WaitBusy();
            var deletedResponse = base.Execute();

            try
            {
                this.IsBusy_Delete = true;
                System.Threading.Thread.Sleep(1);
                foreach (var entity in this.FilteredEntities.ToList())
                    this.Database.Remove(entity);
            }
            finally
            {
                this.IsBusy_Delete = false;
            }

            return deletedResponse;
        }

    }
}
