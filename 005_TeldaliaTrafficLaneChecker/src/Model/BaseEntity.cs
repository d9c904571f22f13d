using System;

namespace Teldalia.TrafficLane.Checker.Model
{
    /// <summary>
    /// Base of the stored entities.
    /// </summary>
    [Serializable]
    public class BaseEntity
    {
    }
}
