namespace Teldalia.TrafficLane.Checker.Model
{
    /// <summary>
    /// Marks a request with the type of its response; ServiceContext infers TResponse from it.
    /// </summary>
    public interface IReturn<TResponse>
    {
    }
}
