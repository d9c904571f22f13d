/*
 * Adds one new entity built from a request object: Execute takes the next free key, creates a T,
 * copies onto it each writable property whose name also exists on the request, sets the key and
 * appends the entity to the static list. It returns the new key in a CreatedResponse and uses no
 * predicates.
 */
using Teldalia.TrafficLane.Checker.Model;
using System;
using System.Linq;
using System.Reflection;

namespace Teldalia.TrafficLane.Checker.PseudoDatabase
{
    public class InsertBuilder<T> : Builder<T, CreatedResponse>
                            where T : IHasIntegerKey, new()
    {

        public InsertBuilder(object createRequest)
            : base()
        {
            this.WaitBusy();
            this.createRequest = createRequest;
        }

        #region Field

        private object createRequest;

        #endregion

        #region Method

        public override CreatedResponse Execute()
        {
            this.WaitBusy();
            this.IsBusy_Insert = true;

            // Zero marks that no key has been found; it stays zero only when all 1000 attempts
            // throw, which the check below turns into an exception.
            int id = 0;
            // The key is taken and the entity added under the list's lock, so inserts on other
            // threads can't take the same key or add at the same time.
            lock (this.Database)
            {
                for (int i = 0; i < 1000; i++)
                {
                    try
                    {
                        var array = this.Database.ToArray();
                        // Example: stored keys 1, 2 and 5 give 6; an empty list gives 1.
                        id = array.Length == 0 ? 1 : array.Max(x => x.IntegerKey) + 1;//IDが配列の添え字に一致しないこともあるのでLengthを使わない
                    }
                    catch
                    {
                        System.Threading.Thread.Sleep(1);
                        continue;
                    }
                    break;
                }
                if (id < 1)
                    throw new Exception("コレクションに関連したエラーにより、新たなインデックス番号を作成できませんでした。");

                try
                {
                    var entity = Activator.CreateInstance<T>();

                    // Same-named properties must have assignable types, since SetValue throws on a
                    // mismatch; get-only entity properties are skipped by the CanWrite check.
                    var requestProperties = createRequest.GetType().GetProperties();
                    foreach (PropertyInfo requestTypePorperty in requestProperties)
                    {
                        PropertyInfo entityTypeProperty = typeof(T).GetProperty(requestTypePorperty.Name);
                        if (entityTypeProperty != null)
                            if (entityTypeProperty.CanWrite)
                                entityTypeProperty.SetValue(entity, requestTypePorperty.GetValue(createRequest));
                    }

                    // Set after the copy, so any key-named property copied from the request is
                    // overwritten by the new key.
                    entity.IntegerKey = id;
                    this.Database.Add(entity);
                }
                finally
                {
                    this.IsBusy_Insert = false;
                }
            }

            return new CreatedResponse()
            {
                Id = id
            };
        }
        #endregion
    }
}
