/*
 * Declares an empty marker attribute that carries no data or logic.
 */
using System;

namespace Teldalia.TrafficLane.Client.Platform.Attribute
{
    public class IgnoredDispatcherObjectAttribute : System.Attribute
    {
    }
}
