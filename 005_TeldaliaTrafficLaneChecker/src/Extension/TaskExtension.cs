/*
 * Adds a Forget call to Task that takes the task and does nothing with it.
 */
namespace Teldalia.TrafficLane.Checker.Extension
{
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public static class TaskExtension
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Forget(this Task task)
        {
        }
    }
}
