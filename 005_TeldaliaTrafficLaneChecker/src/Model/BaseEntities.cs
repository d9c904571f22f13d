/*
 * Defines the request base that fills itself from another object and the empty or Id-only
 * responses the builders return. BaseRequest reads each public property of the actual request type
 * and assigns the value of a same-named property on the source.
 */
using OpenCvSharp;
using Teldalia.TrafficLane.Checker.Model.Enum;
using System.Reflection;

namespace Teldalia.TrafficLane.Checker.Model
{
    public class BaseRequest
    {
        public BaseRequest(object fromEntity)
        {
            if (fromEntity == null)
                return;

            var reqTypeProperties = this.GetType().GetProperties();
            var entityType = fromEntity.GetType();
            foreach (PropertyInfo reqPropertyInfo in reqTypeProperties)
            {
                PropertyInfo entityPropertyInfo = entityType.GetProperty(reqPropertyInfo.Name);
                // Properties the source lacks keep their defaults; a same-named property of
                // another type makes SetValue throw.
                if (entityPropertyInfo != null)
                    reqPropertyInfo.SetValue(this, entityPropertyInfo.GetValue(fromEntity));
            }
        }
    }
    public class CreatedResponse
    {
        public int Id { get; set; }
    }

    public class UpdatedResponse
    {
    }

    public class DeletedResponse
    {
    }
}
