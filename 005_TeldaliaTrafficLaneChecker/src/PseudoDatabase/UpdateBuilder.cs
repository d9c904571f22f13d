/*
 * Writes a request object's values onto matching entities in place: the request's IntegerKey, if
 * it has one, becomes the filter, and Execute copies every same-named writable property from the
 * request onto each filtered entity before returning an empty UpdatedResponse.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.Linq;
using System.Reflection;

namespace Teldalia.TrafficLane.Checker.PseudoDatabase
{
    public class UpdateBuilder<T> : Builder<T, UpdatedResponse>
                            where T : IHasIntegerKey, new()
    {

        public UpdateBuilder(object updateRequest)
            : base()
        {
            this.WaitBusy();
            // A request that doesn't implement IHasIntegerKey adds no filter, so without a Where
            // or Or call every entity in the list is updated.
            int? id = (updateRequest as IHasIntegerKey)?.IntegerKey;
            if (id != null)
                this.Where(x => x.IntegerKey == id);

            this.updateRequest = updateRequest;
        }

        #region Field

        private object updateRequest;

        #endregion

        #region Method

        public override UpdatedResponse Execute()
        {
            this.WaitBusy();
            var updatedResponse = base.Execute();

            try
            {
                this.IsBusy_Update = true;
                var requestType = this.updateRequest.GetType();
                var filteredList = this.FilteredEntities.ToList();

                var requestProperties = requestType.GetProperties();
                // Each matching property is copied as it stands, nulls and defaults included; for
                // example, a request with Rate null clears Rate on the entity, so a request built
                // from the entity keeps the values it doesn't change.
                foreach (PropertyInfo requestTypePorperty in requestProperties)
                {
                    PropertyInfo entityTypeProperty = typeof(T).GetProperty(requestTypePorperty.Name);
                    if (entityTypeProperty != null)
                        if (entityTypeProperty.CanWrite)
                            foreach (T entity in filteredList)
                                entityTypeProperty.SetValue(entity, requestTypePorperty.GetValue(this.updateRequest));
                }
            }
            finally
            {
                this.IsBusy_Update = false;
            }

            return updatedResponse;
        }

        #endregion
    }
}
