/*
 * Reads entities, optionally limited to one IntegerKey and to a maximum count. Execute filters the
 * whole list first and then applies Take, so take 2 over five matches returns the first two in
 * list order; without take, the filtered list itself is returned.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.Collections.Generic;
using System.Linq;

namespace Teldalia.TrafficLane.Checker.PseudoDatabase
{
    public class SelectBuilder<T> : Builder<T, IEnumerable<T>>
                        where T : IHasIntegerKey
    {
        public SelectBuilder(int? id = null, int? take = null)
            : base()
        {
            this.WaitBusy();

            if (id != null)
                this.Where(x => x.IntegerKey == id);

            if (take != null)
                this.take = take;
        }

        #region Field

        private int? take;

        #endregion

        #region Method

        public override IEnumerable<T> Execute()
        {
            this.WaitBusy();
            if (this.take == null)
                return base.Execute();

            return base.Execute().Take(this.take.Value);
        }
        #endregion
    }
}
