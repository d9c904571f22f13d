/*
 * Defines the contour-finding contract; ServiceContext resolves such parameters to the class named
 * without the leading I.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Checker.Detection
{
    // CAUTION: インターフェースを指定しているモデルでは、インターフェース指定もちゃんとやること！
    // ex: ServiceContext.GetManagers()などを使用する場合。
    public interface IContoursFindingManager
    {
        ContoursFindingResponse Run(ContoursFindingRequest request);
    }
}
