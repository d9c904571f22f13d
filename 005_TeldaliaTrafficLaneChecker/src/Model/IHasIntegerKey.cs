namespace Teldalia.TrafficLane.Checker.Model
{
    /// <summary>
    /// The integer key the PseudoDatabase builders select, update and delete by.
    /// </summary>
    public interface IHasIntegerKey
    {
        int IntegerKey { get; set; }
    }
}
