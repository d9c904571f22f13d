/*
 * Supplies the filtering and busy-waiting base for builders over the static lists in Database. The
 * constructor finds the list for TEntity by reflection; Where, And and Or gather predicates;
 * Execute waits in WaitBusy, runs Filter over a snapshot of the list and keeps the matches in
 * FilteredEntities, which the update and delete subclasses then act on.
 */
using Teldalia.TrafficLane.Checker.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Teldalia.TrafficLane.Checker.PseudoDatabase
{
    public abstract class Builder<TEntity, TResponse>
            where TResponse : class
    {

        /// <summary>
        /// Picks the one public field of Database typed exactly IList&lt;TEntity&gt;, e.g.
        /// RcCheckResultItem for CheckResultItem; Single throws when there is no such field or more
        /// than one.
        /// </summary>
        protected Builder()
        {
            Database = typeof(PseudoDatabase.Database)
                .GetFields()
                .Where(x => x.FieldType.Equals(typeof(IList<TEntity>)))
                .Single()
                .GetValue(null) as IList<TEntity>;
        }

        #region Field

        /// <summary>
        /// The busy flags are instance fields, so WaitBusy waits only on work started by this same
        /// builder object.
        /// </summary>
        protected bool IsBusy_Insert;
        protected bool IsBusy_Update;
        protected bool IsBusy_Delete;
        protected bool IsBusy_Filter;

        #endregion

        #region Property

        protected bool IsBusy
        {
            get { return this.IsBusy_Insert || this.IsBusy_Update || this.IsBusy_Delete || this.IsBusy_Filter; }
        }

        protected IList<TEntity> Database { get; }

        protected IEnumerable<TEntity> FilteredEntities { get; private set; }

        protected IList<Func<TEntity, bool>> AndPredicates { get; set; }

        protected IList<Func<TEntity, bool>> OrPredicates { get; set; }

        #endregion

        #region Method

        /// <summary>
        /// Where replaces the And list, and subclass constructors set their Id filter through it,
        /// so calling Where again drops that filter; And must follow a Where because it adds to
        /// that list.
        /// </summary>
        public Builder<TEntity, TResponse> Where(Func<TEntity, bool> predicate)
        {
            this.AndPredicates = new List<Func<TEntity, bool>> { predicate };
            return this;
        }

        public Builder<TEntity, TResponse> And(Func<TEntity, bool> predicate)
        {
            this.AndPredicates.Add(predicate);
            return this;
        }

        /// <summary>
        /// Or predicates accumulate; for example, Where(a).Or(b).Or(c) keeps entities where a holds
        /// and b or c holds.
        /// </summary>
        public Builder<TEntity, TResponse> Or(Func<TEntity, bool> predicate)
        {
            if (OrPredicates == null)
                OrPredicates = new List<Func<TEntity, bool>>();

            OrPredicates.Add(predicate);
            return this;
        }

        /// <summary>
        /// Returns the one match, or the first of several matches, or default(TEntity) when nothing
        /// matches; when every attempt throws, the last attempt's exception is thrown.
        /// </summary>
        public TEntity ExecuteSingle()
        {
            this.WaitBusy();
            IEnumerable<TEntity> filteredEntities = null;
            for (int j = 0; j < 100; j++)
            {
                try
                {
                    // Execute is virtual, so only a builder whose Execute returns a TEntity
                    // sequence gives results here; for any other builder the cast is null on all
                    // 100 attempts, each attempt still runs Execute, and default is returned.
                    filteredEntities = this.Execute() as IEnumerable<TEntity>;
                    if (filteredEntities != null)
                    {
                        // Zero or several matches end the loop; First then returns the earliest
                        // match in list order, or throws on an empty result, which the catch turns
                        // into default.
                        if (filteredEntities.Count() == 1)
                            return filteredEntities.Single();

                        else
                            break;
                    }

                }
                catch when (j < 99) { }
                System.Threading.Thread.Sleep(1);
            }
            try
            {
                return filteredEntities.First();
            }
            catch (Exception)
            {
                return default(TEntity);
            }

        }

        /// <summary>
        /// When the filtered list can be cast to TResponse, as with IEnumerable&lt;T&gt;, the list
        /// itself is returned; Created, Updated and Deleted responses get a new empty instance from
        /// their parameterless constructor.
        /// </summary>
        public virtual TResponse Execute()
        {
            this.WaitBusy();
            this.FilteredEntities = this.Filter();
            return this.FilteredEntities as TResponse ?? Activator.CreateInstance<TResponse>();
        }

        /// <summary>
        /// Polls every 5 ms and throws after 10,000 waits, about 50 seconds of sleeping.
        /// </summary>
        protected void WaitBusy()
        {
            int count = 0;
            while (this.IsBusy)
            {
                count++;
                if (count > 1000 * 10)
                    throw new Exception("データのロック状態が続いています。");

                System.Threading.Thread.Sleep(5);
            }
        }

        private IEnumerable<TEntity> Filter()
        {
            this.WaitBusy();
            this.IsBusy_Filter = true;

            List<TEntity> filteredEntities = new List<TEntity>();
            try
            {
                // ToArray can throw if another thread changes the list mid-copy; each throw
                // retries after 1 ms, up to 1000 times, and the last attempt's exception is
                // thrown.
                for (int j = 0; j < 1000; j++)
                {
                    try
                    {
                        // Each attempt starts over, so a retry after a partial pass adds no match
                        // twice.
                        filteredEntities.Clear();
                        TEntity[] snapshot = this.Database.ToArray();
                        for (int i = 0; i < snapshot.Length; i++)
                        {
                            TEntity entity = snapshot[i];
                            // An entity passes when every And predicate and at least one Or
                            // predicate return true, and a null list sets no condition; Or
                            // predicates run only for entities that passed all And.
                            if (this.AndPredicates == null || this.AndPredicates.All(x => x(entity)))
                                if (this.OrPredicates == null || this.OrPredicates.Any(x => x(entity)))
                                    filteredEntities.Add(entity);
                        }
                        break; //ロックされていない
                    }
                    catch when (j < 999) { }
                    System.Threading.Thread.Sleep(1);
                }

            }
            finally
            {
                this.IsBusy_Filter = false;
            }
            // The list holds the same objects as Database, so for class entities UpdateBuilder's
            // changes land in the stored items.
            return filteredEntities;
        }
        #endregion
    }
}
